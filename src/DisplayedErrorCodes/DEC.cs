/*
 * Defines DEC, a closed set of error codes. The constructor is private, so the static readonly
 * fields are the only instances, and each holds its own name as text. ToString and an implicit
 * conversion both return that text, so a DEC can go wherever a string is expected. DEC does not
 * override Equals or ==, so two DEC values compare by reference, and each field is its one
 * instance. Comparing a DEC with a string converts the DEC to a string and compares the text.
 */
namespace DisplayedErrorCodes
{
    // The codes shown with error popups (so that support can tell where an
    // error came from). A code reads as its name wherever a string is wanted.
    public sealed class DEC
    {
        /// <summary>
        /// Readonly and set only in the constructor, so a code's text cannot change after its field
        /// is created.
        /// </summary>
        private readonly string code;

        /// <summary>
        /// Private, so new codes can only be made inside this class, as new static fields.
        /// </summary>
        private DEC(string code)
        {
            this.code = code;
        }

        /// <summary>
        /// String formatting and concatenation call this, so a code prints as its text, for example
        /// "APMA0".
        /// </summary>
        public override string ToString()
        {
            return code;
        }

        /// <summary>
        /// Being implicit, this lets a DEC pass to a string parameter with no cast. A null DEC
        /// gives null here, where calling ToString on it would throw.
        /// </summary>
        public static implicit operator string(DEC dec)
        {
            return dec != null ? dec.code : null;
        }

        /// <summary>
        /// Each field's text equals its name. Nothing here checks this, so a new field must repeat
        /// its name by hand.
        /// </summary>
        public static readonly DEC APMA0 = new DEC("APMA0");
        public static readonly DEC APMA1 = new DEC("APMA1");
        public static readonly DEC APMA10 = new DEC("APMA10");
        public static readonly DEC APMA11 = new DEC("APMA11");
        public static readonly DEC APMA12 = new DEC("APMA12");
        public static readonly DEC APMA13 = new DEC("APMA13");
        /// <summary>
        /// The fields follow string order rather than numeric order, so APMA10 to APMA13 come
        /// before APMA2.
        /// </summary>
        public static readonly DEC APMA2 = new DEC("APMA2");
        public static readonly DEC APMA3 = new DEC("APMA3");
        public static readonly DEC APMA4 = new DEC("APMA4");
        public static readonly DEC APMA5 = new DEC("APMA5");
        public static readonly DEC APMA6 = new DEC("APMA6");
        public static readonly DEC APMA7 = new DEC("APMA7");
        public static readonly DEC APMA8 = new DEC("APMA8");
        public static readonly DEC APMA9 = new DEC("APMA9");
        /// <summary>
        /// A code exists only if it has a field here, so a run of numbers can skip values.
        /// </summary>
        public static readonly DEC BARE0 = new DEC("BARE0");
        public static readonly DEC BC0 = new DEC("BC0");
        public static readonly DEC BEMPTY = new DEC("BEMPTY");
        public static readonly DEC BLDA0 = new DEC("BLDA0");
        public static readonly DEC BLEM = new DEC("BLEM");
        public static readonly DEC BLEM0 = new DEC("BLEM0");
        public static readonly DEC BLEM1 = new DEC("BLEM1");
        public static readonly DEC BLEM2 = new DEC("BLEM2");
        public static readonly DEC BLEM3 = new DEC("BLEM3");
        public static readonly DEC BLEM4 = new DEC("BLEM4");
        public static readonly DEC BLFR0 = new DEC("BLFR0");
        public static readonly DEC BLSO0 = new DEC("BLSO0");
        public static readonly DEC BLSO1 = new DEC("BLSO1");
        public static readonly DEC BRET = new DEC("BRET");
        public static readonly DEC CFG360 = new DEC("CFG360");
        /// <summary>
        /// Some runs use two-digit suffixes, as in ERNP00. The suffix is part of the text, so ERNP0
        /// would be a different code from ERNP00.
        /// </summary>
        public static readonly DEC ERDR00 = new DEC("ERDR00");
        public static readonly DEC ERNP00 = new DEC("ERNP00");
        public static readonly DEC ERNP01 = new DEC("ERNP01");
        public static readonly DEC ERNP02 = new DEC("ERNP02");
        public static readonly DEC ERNP03 = new DEC("ERNP03");
        public static readonly DEC ERNP04 = new DEC("ERNP04");
        public static readonly DEC ERNP05 = new DEC("ERNP05");
        /// <summary>
        /// With zero padding, string order matches numeric order here, and FRAG10 sorts after
        /// FRAG09.
        /// </summary>
        public static readonly DEC FRAG01 = new DEC("FRAG01");
        public static readonly DEC FRAG02 = new DEC("FRAG02");
        public static readonly DEC FRAG03 = new DEC("FRAG03");
        public static readonly DEC FRAG04 = new DEC("FRAG04");
        public static readonly DEC FRAG05 = new DEC("FRAG05");
        public static readonly DEC FRAG06 = new DEC("FRAG06");
        public static readonly DEC FRAG07 = new DEC("FRAG07");
        public static readonly DEC FRAG08 = new DEC("FRAG08");
        public static readonly DEC FRAG09 = new DEC("FRAG09");
        public static readonly DEC FRAG10 = new DEC("FRAG10");
        public static readonly DEC GAKI0 = new DEC("GAKI0");
        public static readonly DEC GALO1 = new DEC("GALO1");
        public static readonly DEC GALO2 = new DEC("GALO2");
        public static readonly DEC GALO4 = new DEC("GALO4");
        public static readonly DEC GALO5 = new DEC("GALO5");
        public static readonly DEC GBMAN1 = new DEC("GBMAN1");
        public static readonly DEC GBMAN2 = new DEC("GBMAN2");
        public static readonly DEC GBMAN3 = new DEC("GBMAN3");
        public static readonly DEC GLB0 = new DEC("GLB0");
        public static readonly DEC GLOAD1 = new DEC("GLOAD1");
        public static readonly DEC GLOAD13 = new DEC("GLOAD13");
        public static readonly DEC GLOAD14 = new DEC("GLOAD14");
        public static readonly DEC GLOAD15 = new DEC("GLOAD15");
        public static readonly DEC GLOAD16 = new DEC("GLOAD16");
        public static readonly DEC GLOAD17 = new DEC("GLOAD17");
        public static readonly DEC GLOAD18 = new DEC("GLOAD18");
        public static readonly DEC GLOAD19 = new DEC("GLOAD19");
        /// <summary>
        /// Without padding, GLOAD2 sorts after GLOAD19 and GLOAD3 after GLOAD29, which is why the
        /// list reads out of numeric order.
        /// </summary>
        public static readonly DEC GLOAD2 = new DEC("GLOAD2");
        public static readonly DEC GLOAD21 = new DEC("GLOAD21");
        public static readonly DEC GLOAD22 = new DEC("GLOAD22");
        public static readonly DEC GLOAD23 = new DEC("GLOAD23");
        public static readonly DEC GLOAD24 = new DEC("GLOAD24");
        public static readonly DEC GLOAD26 = new DEC("GLOAD26");
        public static readonly DEC GLOAD27 = new DEC("GLOAD27");
        public static readonly DEC GLOAD28 = new DEC("GLOAD28");
        public static readonly DEC GLOAD29 = new DEC("GLOAD29");
        public static readonly DEC GLOAD3 = new DEC("GLOAD3");
        public static readonly DEC GLOAD31 = new DEC("GLOAD31");
        public static readonly DEC GLOAD35 = new DEC("GLOAD35");
        public static readonly DEC GLOAD36 = new DEC("GLOAD36");
        public static readonly DEC GLOAD37 = new DEC("GLOAD37");
        public static readonly DEC GLOAD38 = new DEC("GLOAD38");
        public static readonly DEC GLOAD39 = new DEC("GLOAD39");
        public static readonly DEC GLOAD4 = new DEC("GLOAD4");
        /// <summary>
        /// All fields are created together on first use of DEC, in the order written. None depends
        /// on another, so that order does not change any value.
        /// </summary>
        public static readonly DEC INSC0 = new DEC("INSC0");
        public static readonly DEC INTR00 = new DEC("INTR00");
        public static readonly DEC INTR01 = new DEC("INTR01");
        public static readonly DEC INTR02 = new DEC("INTR02");
        public static readonly DEC INTR03 = new DEC("INTR03");
        public static readonly DEC INTR04 = new DEC("INTR04");
        public static readonly DEC MACL0 = new DEC("MACL0");
        public static readonly DEC MACL1 = new DEC("MACL1");
        public static readonly DEC MACL10 = new DEC("MACL10");
        public static readonly DEC MACL11 = new DEC("MACL11");
        public static readonly DEC MACL12 = new DEC("MACL12");
        public static readonly DEC MACL13 = new DEC("MACL13");
        public static readonly DEC MACL14 = new DEC("MACL14");
        public static readonly DEC MACL15 = new DEC("MACL15");
        public static readonly DEC MACL16 = new DEC("MACL16");
        public static readonly DEC MACL17 = new DEC("MACL17");
        public static readonly DEC MACL2 = new DEC("MACL2");
        public static readonly DEC MACL3 = new DEC("MACL3");
        public static readonly DEC MACL4 = new DEC("MACL4");
        public static readonly DEC MACL5 = new DEC("MACL5");
        public static readonly DEC MACL6 = new DEC("MACL6");
        public static readonly DEC MACL7 = new DEC("MACL7");
        public static readonly DEC MACL8 = new DEC("MACL8");
        public static readonly DEC MACL9 = new DEC("MACL9");
        /// <summary>
        /// Every field is a separate object, even where two names differ only in the final digit.
        /// </summary>
        public static readonly DEC PVTE0 = new DEC("PVTE0");
        public static readonly DEC PVTE1 = new DEC("PVTE1");
        public static readonly DEC SACR01 = new DEC("SACR01");
        public static readonly DEC SACR02 = new DEC("SACR02");
        public static readonly DEC SACR03 = new DEC("SACR03");
        public static readonly DEC SACR04 = new DEC("SACR04");
        public static readonly DEC SACR05 = new DEC("SACR05");
        public static readonly DEC SACR06 = new DEC("SACR06");
        public static readonly DEC SACR07 = new DEC("SACR07");
        public static readonly DEC SACR08 = new DEC("SACR08");
        public static readonly DEC SSYNC0 = new DEC("SSYNC0");
        public static readonly DEC SSYNC1 = new DEC("SSYNC1");
        public static readonly DEC TUPL0 = new DEC("TUPL0");
        /// <summary>
        /// UPINV00 to UPINV10 are zero-padded, so string and numeric order agree within this run.
        /// </summary>
        public static readonly DEC UPINV00 = new DEC("UPINV00");
        public static readonly DEC UPINV01 = new DEC("UPINV01");
        public static readonly DEC UPINV02 = new DEC("UPINV02");
        public static readonly DEC UPINV03 = new DEC("UPINV03");
        public static readonly DEC UPINV04 = new DEC("UPINV04");
        public static readonly DEC UPINV05 = new DEC("UPINV05");
        public static readonly DEC UPINV06 = new DEC("UPINV06");
        public static readonly DEC UPINV07 = new DEC("UPINV07");
        public static readonly DEC UPINV08 = new DEC("UPINV08");
        public static readonly DEC UPINV09 = new DEC("UPINV09");
        /// <summary>
        /// A new code keeps the list in string order only if it goes where its name sorts. This
        /// field is last because UPINV10 sorts last.
        /// </summary>
        public static readonly DEC UPINV10 = new DEC("UPINV10");
    }
}

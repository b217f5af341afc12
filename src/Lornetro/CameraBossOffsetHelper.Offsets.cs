/*
 * Each OffsetInfo pairs an offset class with an offset type. A field left unset reads as the zero
 * member, so such an entry holds the Default class and the None type.
 */
namespace Lornetro {
    public partial class CameraBossOffsetHelper {

        public enum OffsetClasses {
            Default,
            PvP,
            LoL,
            BNW
        }

        public enum OffsetTypes {
            None,
            Default,
            ExtraSlots,
            LargeCharacter,
            XLargeCharacter,
            LargeCharacterAndExtraSlots,
            XLargeCharacterAndExtraSlots,
            Replay,
            ReplayWithLargeCharacter
        }

        public partial class OffsetInfo {
            public OffsetClasses offsetClass;
            public OffsetTypes offsetType;
        }
    }
}

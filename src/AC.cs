// Hidden battle dialog trigger names, by key; nothing is decoded: each stands for itself.
public static class AC
{
    public static class I
    {
        public const string TMZ = "TMZ";
    }
}

// Stand-in for the OKidsTags analytics tag SDK: records that it was initialized; sends nothing.
public static class OKidsTags
{
    public static bool Initialized { get; private set; }

    public static void Init()
    {
        Initialized = true;
    }
}

namespace TalviNia.Store
{
    public sealed partial class RestrictedItemDecorator
    {
        // The desaturating shader's colour amount: 0 draws grey, 1 draws full colour.
        const string _GrayscaleShaderPropertyName = "_Saturation";

        enum state
        {
            INIT,
            RESTRICTED,
            UNRESTRICTED
        }

        state _state = state.INIT;
    }
}

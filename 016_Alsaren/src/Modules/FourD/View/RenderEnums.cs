namespace Alsaren.Modules.FourD.View
{
    /// <summary>
    /// Color map choices for rendering; the explicit numbers keep stored settings stable.
    /// </summary>
    internal enum RenderColorMapsEnum
    {
        Surface = 0,
        TranspMax = 1,
        TranspXRay = 2,
        Light = 3,
    }

    /// <summary>
    /// Gray maps that pair two rendering styles, with the names combined by an underscore.
    /// </summary>
    internal enum RenderGrayColorMapsEnum
    {
        TranspMax_Surface = 0,
        TranspXRay_Surface = 1,
        TranspMin_Surface = 2,
        SurfTexture_TranspXRay = 3,
        TranspMax_TranspXRay = 4,
        TranspXRay_TranspXRay = 5,
        TranspMin_TranspXRay = 6,
    }

    // Written for the build: the gray maps the 3D render parameter (D3_RENDER_GRAY_MAP_NAME) offers. Only
    // Kidney is named by the code and nothing tells its place in the list: only it is declared.
    internal enum RenderGrayMapsEnum
    {
        Kidney,
    }

    /// <summary>
    /// Render types; each value selects the color map enum used with it.
    /// </summary>
    internal enum RenderTypeEnum
    {
        Gray = 0,
        GrayInv = 1,
        Color = 2,
        GrayColor = 3,
        Vocal = 4,
    }
}

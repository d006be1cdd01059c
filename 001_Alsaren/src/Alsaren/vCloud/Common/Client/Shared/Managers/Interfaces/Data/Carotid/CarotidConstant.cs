using System;
using System.IO;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Carotid
{
    /// <summary>
    /// Where the carotid display's browser view and the images it shows lie: the view's page, the surface
    /// textures and the clip images, each with a folder for the adjusted copies.
    /// </summary>
    public static class CarotidConstant
    {
        private static readonly string Root = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Displayers", "WebDisplay", "Carotid3D");

        public static readonly string MainHtml = Path.Combine(Root, "index.html");

        public static readonly string WebTextureFolder = Path.Combine(Root, "Texture");

        public static readonly string WebTempTextureFolder = Path.Combine(Root, "TempTexture");

        public static readonly string ClipImgFolder = Path.Combine(Root, "ClipImage");

        public static readonly string TempClipImgFolder = Path.Combine(Root, "TempClipImage");
    }
}

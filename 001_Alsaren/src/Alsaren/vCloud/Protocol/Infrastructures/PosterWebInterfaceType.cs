/*
 * Web interface kinds numbered 0 to 4 by declaration order, so reordering them renumbers them.
 */
namespace Alsaren.vCloud.Protocol.Infrastructures
{
    public enum PosterWebInterfaceType
    {
        ChengZe,
        Garea,
        YunZhen,
        JinYiQiao,
        WeiYi,
    }
}

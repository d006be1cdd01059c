/*
 * A main light, two sub lights and two overall floats; ThumbnailLightParam.Lights holds sixteen of
 * these inline.
 */
namespace Alsaren.DataTypes;

public struct MultiLights
{
    public MultiLightParams MainLight;
    public MultiLightParams SubLight1;
    public MultiLightParams SubLight2;
    public float intensityAll; // 光照强度， 亮度范围[0.0， 1.0];
    public float fluidIntensity; // 液体强度, 会影响渲染效果，强度越大越红，正在演进，值范围[0,1]
}

using System.Runtime.InteropServices;

namespace Alsaren.DataTypes;

/// <summary>
/// The order matches the native type codes, 0 to 2.
/// </summary>
public enum LightSourceType
{
    MultiDirectionalLight,
    MultiPointLight,
    MultiSpotLight,
    None
}

/// <summary>
/// The color and dir arrays must hold exactly 3 floats each, or marshalling to native code fails.
/// </summary>
public struct MultiLightParams
{
    private const int NUM_COUNT = 3;
    public float distance; // 光源距离范围[-1.0， 1.0]
    public float intensity; // 光源强度， 亮度范围[0.0， 1.0]
    public float lightIntensity; // PBR光照强度
    public float angle; // PBR光源角度半张角 度为单位

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = NUM_COUNT)]
    public float[] color; // PBR光源颜色

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = NUM_COUNT)]
    public float[] dir; // 光源方向 对应XYZ
    public LightSourceType type; // 类型 0：directional light, 1:point light, 2:spot light
    public bool moveEnable; // 光线跟随相机本身使能， 为true时通过distance控制与相机距离， dir代表相机坐标系下近似方向
    public bool isOn; // 灯光开关
}

/// <summary>
/// Lights must hold exactly 16 entries, one for each GPU.
/// </summary>
public struct ThumbnailLightParam
{
    public const int NUM_COUNT = 16;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = NUM_COUNT)]
    public MultiLights[] Lights; // 多GPU渲染支持NUM_COUNT(16)个GPU
    public int ThumbnailNum; // 生成预览图的数量，取值范围为SUPPORT_NUM
    public int ThumbnailWidth;
    public int ThumbnailHeight;
}

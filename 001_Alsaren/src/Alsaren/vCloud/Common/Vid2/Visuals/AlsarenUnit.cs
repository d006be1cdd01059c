namespace Alsaren.vCloud.Common.Vid2.Visuals
{
    public enum AlsarenUnit
    {
        /// <summary>
        /// Units are grouped by tens: length in the 10s, time in the 20s, angle in the 30s and so
        /// on, so a unit's group is its value divided by ten.
        /// </summary>
        None = 0,
        percent = 1,
        /// <summary>
        /// 长度单位
        /// </summary>
        cm = 10,
        /// <summary>
        /// Explicit values keep every unit stable; add a new unit inside its group's free numbers.
        /// </summary>
        mm = 11,
        inch = 12,
        ft = 13,
        /// <summary>
        /// 时间单位
        /// </summary>
        s = 20,
        minute = 21,
        hour = 22,
        day = 23,
        week = 24,
        week_day =25,
        Tick = 26,
        msec = 27,
        /// <summary>
        /// 角度单位
        /// </summary>
        degree = 30,
        radian = 31,
        /// <summary>
        /// 重量单位
        /// </summary>
        g = 40,
        mg = 41,
        ng = 42,
        kg = 43,
        oz = 44,
        lb = 45,
        /// <summary>
        /// 面积单位
        /// </summary>        
        cm2 = 50,
        mm2 = 51,
        m2 = 52,
        /// <summary>
        /// 体积单位
        /// </summary>
        cm3 = 60, 
        mm3 = 61, 
        ml = 62, 
        L = 63,
        /// <summary>
        /// 速度单位
        /// </summary>
        cms = 70,
        mms = 71,
        ms = 72,
        /// <summary>
        /// 加速度单位
        /// </summary>
        cms2 = 80,
        mms2 = 81,
        /// <summary>
        /// 容积速度单位
        /// </summary>
        cm3s = 90,
        /// <summary>
        /// Implicit after cm3s = 90, so mls is 91, mlmin 92 and Lmin 93.
        /// </summary>
        mls,
        mlmin,
        Lmin,
        /// <summary>
        /// 浓度单位
        /// </summary>
        gcm3 = 100,
        /// <summary>
        /// Implicit after gcm3 = 100, so gml is 101 and ngml 102.
        /// </summary>
        gml,
        ngml,
        /// <summary>
        /// 压强单位
        /// </summary>
        mmHg = 110,
        /// <summary>
        /// mV sits alone at 120 with no group comment.
        /// </summary>
        mV = 120,
        /// <summary>
        /// 频率单位
        /// </summary>
        Hz = 130,
        /// <summary>
        /// Implicit after Hz = 130, so KHz is 131 and HR 132.
        /// </summary>
        KHz,
        HR,
        /// <summary>
        /// 体积相对于面积的比值单位
        /// </summary>
        cm3m2 = 140,
        /// <summary>
        /// Implicit after cm3m2 = 140, so mlm2 is 141.
        /// </summary>
        mlm2,
        cm3sm2 = 150,
        /// <summary>
        /// Implicit after cm3sm2 = 150, so mlsm2 is 151; 152 is unused before cm3minm2 = 153.
        /// </summary>
        mlsm2,
        cm3minm2 = 153,
        mlminm2 = 154,
        Lminm2 = 155,
        /// <summary>
        /// 容积变化的比率单位
        /// </summary>
        circs = 160,
        /// <summary>
        /// 每次容积变化单位
        /// </summary>
        mlbeat = 170,
        /// <summary>
        /// Pa单位
        /// </summary>
        mm2pa = 180,
        /// <summary>
        /// Implicit after mm2pa = 180, so d1mpa is 181 and kpa 182.
        /// </summary>
        d1mpa,
        kpa,
        /// <summary>
        /// 压强梯度单位
        /// </summary>
        mmHgs = 190,
        /// <summary>
        /// BSA-MLLRM单位
        /// </summary>
        gm2 = 200,
        cm2m2 = 210,
        /// <summary>
        /// Written for the build: a fraction of the whole (0..1), beside percent in the unitless group.
        /// </summary>
        Ratio = 2,
    }
}

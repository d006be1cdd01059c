/*
 * Holds one conversion delegate per target type T, so callers turn a boxed value into T with
 * ConverterManager<T>.Convert(value) instead of switching on the type. The static constructor
 * assigns the delegates for every listed type at once. It runs the first time any closed
 * ConverterManager<X> is touched, so reading the delegate of a listed type finds it already set.
 */
using System;
using Alsaren.DataManager.Data;
using Alsaren.DataManager.Infrastructure;

namespace Alsaren.DataManager.Base
{
    /// <summary>转换委托管理器
    /// </summary>
    /// <typeparam name="T">转换目标类型</typeparam>
    public static class ConverterManager<T>
    {
        /// <summary> 根据传入进来的数据类型确定转换方法
        /// Convert the value to the target data type.
        /// </summary>
        public static Func<object, T> Convert;
        static ConverterManager()
        {
            ConverterManager<UInt16>.Convert = System.Convert.ToUInt16;
            ConverterManager<UInt32>.Convert = System.Convert.ToUInt32;
            ConverterManager<Int32>.Convert = System.Convert.ToInt32;
            // The strings "1" and "0" map to true and false first, because Convert.ToBoolean
            // parses only "True"/"False" text; any other value goes to Convert.ToBoolean.
            ConverterManager<Boolean>.Convert = v => ((v is string) && ("1" == (string)v)) ? true :
                                                     ((v is string) && ("0" == (string)v)) ? false :
                                                     System.Convert.ToBoolean(v);

            ConverterManager<Double>.Convert = System.Convert.ToDouble;
            ConverterManager<String>.Convert = System.Convert.ToString;
            ConverterManager<Single>.Convert = System.Convert.ToSingle;

            ConverterManager<TimeInterval>.Convert = v => (TimeInterval) v;
            ConverterManager<object>.Convert = v => v;
            ConverterManager<DVector3D>.Convert = v => (DVector3D) v;
            ConverterManager<IVector3D>.Convert = v => (IVector3D) v;
            ConverterManager<double[]>.Convert = v => (double[]) v;
            ConverterManager<DVector3D[]>.Convert = v => (DVector3D[]) v;
            // An already-typed enum is unboxed directly; anything else, such as the string "3" or
            // a long 3, goes through ToInt32 and is cast, and the cast does not check that the
            // number is a defined member.
            ConverterManager<SampleTypeEnum>.Convert =
                v=>v is SampleTypeEnum ? (SampleTypeEnum)v : 
                                      (SampleTypeEnum)(System.Convert.ToInt32(v));
            ConverterManager<ScanPatternEnum>.Convert =
                v => v is ScanPatternEnum ? (ScanPatternEnum)v :
                                     (ScanPatternEnum)(System.Convert.ToInt32(v));        }
    }
}

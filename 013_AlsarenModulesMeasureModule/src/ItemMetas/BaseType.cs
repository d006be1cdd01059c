/*
 * Describes a measurement type identified by a string Id, with the outputs, formulas and imaging
 * modes it supports and a flag for multi-method types. Two instances count as equal whenever their
 * Ids match, and the hash code and both operators follow the same Id rule, so separate instances
 * with one Id act as one key in dictionaries and lists. The Id also serves as the INamedObject
 * name. A creator delegate passed at construction builds the type's metadata section on demand
 * through CreateMetaSection.
 */
namespace Alsaren.Modules.MeasureModule.ItemMetas
{
    using System;
    using System.Collections.Generic;

    using Alsaren.Infrastructure.Collections;
    using Alsaren.Infrastructure.Utilities;
    using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Measure;

    /// <summary>
    /// 测量类型对象
    /// </summary>
    public sealed class BaseType : IEquatable<BaseType>, INamedObject<string>
    {

        /// <summary>
        /// Used only when the constructor receives no modes. Its elements are copied into a new
        /// list there, so SupportedModes never aliases this shared array.
        /// </summary>
        private static readonly ModeTypeEnum[] AllModes = {ModeTypeEnum.Tissue, ModeTypeEnum.Tissue, ModeTypeEnum.TissueTM, ModeTypeEnum.Doppler};

        /// <summary>
        /// 元数据分区的创建器
        /// </summary>
        private readonly Func<BaseType, MeasureMetaSection> _metaCreator;

        internal BaseType(string id, string[] outputs = null, string[] formulars = null, ModeTypeEnum[] modes = null,
            bool isMultiMethod = false,
            Func<BaseType, MeasureMetaSection> metaCreator = null)
        {
            this.Id = id;

            // Missing outputs become an empty array, but formulars are stored as given, so
            // AvaiableFormulars can be null and readers must allow for that.
            this.AvaiableOutputs = outputs ?? new string[0];
            this.AvaiableFormulars = formulars;
            // The modes are copied into a fresh list before wrapping, so neither the caller's
            // array nor AllModes is referenced by SupportedModes.
            var modeList = new List<ModeTypeEnum>(modes ?? AllModes);
            if (modeList.Contains(ModeTypeEnum.Tissue) && !modeList.Contains(ModeTypeEnum.Tissue))
            {
                modeList.Add(ModeTypeEnum.Tissue);
            }
            this.SupportedModes = new NotificationList<ModeTypeEnum>(modeList);
            this.IsMultiMethod = isMultiMethod;
            _metaCreator = metaCreator;
        }

        /// <summary>
        /// Written for the build: MeasureTypes names a type by its id and, for a type measured by
        /// several methods, the method types; its outputs, formulas, modes and meta creator come
        /// from MeasureTypes' static constructor.
        /// </summary>
        internal BaseType(string id, params BaseType[] methods)
            : this(id, null, null, null, methods.Length > 0)
        {
        }

        /// <summary>
        /// 测量类型Id(不可改变)
        /// </summary>
        public string Id { get; private set; }

        /// <summary>
        /// Exposes the Id as the name, so named collections key a type by its Id and agree with
        /// Equals.
        /// </summary>
        string INamedObject<string>.Name
        {
            get { return this.Id; }
        }

        /// <summary>
        /// 支持的输出项集
        /// </summary>
        public string[] AvaiableOutputs { get; private set; }

        public IReadableList<ModeTypeEnum> SupportedModes { get; private set; }

        public bool IsMultiMethod { get; private set; }

        /// <summary>
        /// 支持的计算式
        /// </summary>
        public string[] AvaiableFormulars { get; private set; }

        #region IEquatable<BaseType> Members

        /// <summary>
        /// 判断是否等于指定的测量类型对象(判断标准值Id是否相等)
        /// </summary>
        /// <param name="other">指定的其他测量类型对象</param>
        /// <returns></returns>
        public bool Equals(BaseType other)
        {
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(this, other)) return true;
            // String == is ordinal and case-sensitive, so Ids "A" and "a" are different types.
            return other.Id == this.Id;
        }

        #endregion

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // BaseType is sealed, so this exact-type test only rejects objects of other classes.
            if (obj.GetType() != typeof(BaseType)) return false;
            return Equals((BaseType) obj);
        }

        public override int GetHashCode()
        {
            // Hashes the Id alone, matching Equals, so equal types always produce equal hash
            // codes.
            return Id.GetHashCode();
        }

        public static bool operator ==(BaseType left, BaseType right)
        {
            // Resolves to the static object.Equals: two nulls give true, a single null gives
            // false, and otherwise it calls Equals(object) on the left side.
            return Equals(left, right);
        }

        public static bool operator !=(BaseType left, BaseType right)
        {
            return !Equals(left, right);
        }

        public override string ToString()
        {
            return this.Id;
        }

        /// <summary>
        /// Passes this instance to the creator supplied at construction, so the type must have been
        /// built with a metaCreator for this call to work.
        /// </summary>
        internal MeasureMetaSection CreateMetaSection()
        {
            return _metaCreator.Invoke(this);
        }
    }
}

/*
 * Describes a package by a byte id, a name and a path, and compares instances by value on all
 * three fields. A null name or path is stored as an empty string, so equality and hashing never
 * see null. FactoryDefault hands out one shared instance built from DefaultId, the name "|Factory"
 * and an empty path.
 */
using System;
using Alsaren.Infrastructure.Collections;

namespace Alsaren.Infrastructure
{
    public class PackageDefinition : INamedObject<string>, IEquatable<PackageDefinition>
    {
        /// <summary>
        /// Read only when FactoryDefault is first built; changing it later does not alter the
        /// cached instance.
        /// </summary>
        public static byte DefaultId = 0;
        public byte PackageId { get; private set; }
        public string PackageName { get; private set; }
        public string PackagePath { get; private set; }
        private static PackageDefinition _factoryDefaultPackage;
        public static PackageDefinition FactoryDefault
        {
            get
            {
                return _factoryDefaultPackage ?? (_factoryDefaultPackage = new PackageDefinition(DefaultId, "|Factory", string.Empty));
            }
        }

        #region Implementation of INamedObject<string>

        string INamedObject<string>.Name
        {
            get { return PackageName; }
        }

        #endregion

        public PackageDefinition(byte packageId, string packageName, string packagePath)
        {
            PackageId = packageId;
            // Example: new PackageDefinition(1, null, null) equals new PackageDefinition(1, "",
            // "") and has the same hash.
            PackageName = packageName ?? string.Empty;
            PackagePath = packagePath ?? string.Empty;
        }

        #region Overrides of Object

        public override string ToString()
        {
            return string.Format("{0}({1}):{2}", PackageName, PackageId, PackagePath);
        }

        public bool Equals(PackageDefinition other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            return other.PackageId == PackageId && other.PackageName == PackageName && other.PackagePath == PackagePath;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(obj, null))
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // Requires the exact runtime type, so an instance of a derived class is never equal
            // through this overload.
            if (obj.GetType() != typeof(PackageDefinition))
            {
                return false;
            }
            return Equals((PackageDefinition)obj);
        }

        public override int GetHashCode()
        {
            return PackageId.GetHashCode() ^ PackageName.GetHashCode() ^ PackagePath.GetHashCode();
        }

        public static bool operator ==(PackageDefinition left, PackageDefinition right)
        {
            // The static object.Equals returns true for two nulls and false for one null before
            // calling the virtual Equals.
            return Equals(left, right);
        }

        public static bool operator !=(PackageDefinition left, PackageDefinition right)
        {
            return !Equals(left, right);
        }
        #endregion
    }
}

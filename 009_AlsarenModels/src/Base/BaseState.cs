/*
 * Represents a named state identified by an integer. Equality, hashing and the == and != operators
 * all depend only on StateValue, so Name serves only as the text returned by ToString.
 */
using System;

namespace Alsaren.Models.Base
{
    public sealed class BaseState : IEquatable<BaseState>
    {
        public string Name { get; private set; }

        public int StateValue { get; private set; }

        public BaseState(string stateName, int stateValue)
        {
            Name = stateName;
            StateValue = stateValue;
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Two instances with the same StateValue are equal even when their names differ, e.g.
        /// ("A", 2) equals ("B", 2).
        /// </summary>
        public bool Equals(BaseState other)
        {
            if (ReferenceEquals(other, null)) return false;
            return ReferenceEquals(this, other) || other.StateValue == StateValue;
        }

        public override bool Equals(Object obj)
        {
            if (obj != null) return ReferenceEquals(this, obj) || obj.GetType() == typeof(BaseState) && Equals((BaseState)obj);
            return false;
        }

        public override int GetHashCode()
        {
            return (StateValue);
        }

        /// <summary>
        /// Object.Equals treats two nulls as equal and one null as unequal before calling the
        /// instance Equals, so comparing with null never throws.
        /// </summary>
        public static bool operator == (BaseState left, BaseState right)
        {
            return Object.Equals(left, right);
        }

        public static bool operator != (BaseState left, BaseState right)
        {
            return !Object.Equals(left, right);
        }
    }
}

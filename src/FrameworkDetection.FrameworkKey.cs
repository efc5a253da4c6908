/*
 * A sealed, immutable class that describes a key by name, subkey, label, version and default flag,
 * plus an optional parent key, with value equality in the style of a record. Equality and hashing
 * both start from EqualityContract() and then take every property in the same order. Parent is
 * compared and hashed through this same class, so two keys are equal only if their whole parent
 * chains match step by step.
 */
using System;
using System.Collections.Generic;
using System.Text;

static partial class FrameworkDetection
{
    sealed partial class FrameworkKey : IEquatable<FrameworkKey>
    {
        public FrameworkKey(
            string name,
            string subkey,
            string label,
            Version version,
            bool isDefault = false,
            FrameworkKey? parent = null)
        {
            Name = name;
            Subkey = subkey;
            Label = label;
            Version = version;
            IsDefault = isDefault;

            Parent = parent;
        }

        /// <summary>
        /// Copy.
        /// </summary>
        FrameworkKey(FrameworkKey other)
        {
            Name = other.Name;
            Subkey = other.Subkey;
            Label = other.Label;

            Version = other.Version;
            IsDefault = other.IsDefault;

            Parent = other.Parent;
        }

        public string Name { get; }

        public string Subkey { get; }

        public string Label { get; }

        public Version Version { get; }

        public bool IsDefault { get; }

        public FrameworkKey? Parent { get; }

        public override string ToString()
        {
            var sb = new StringBuilder(TextTable.jt(1291589144));
            sb.Append(TextTable.jt(1291588852));

            if (AppendFields(sb))
                sb.Append(' ');

            sb.Append('}');
            return sb.ToString();
        }

        public static
            bool operator !=(
                FrameworkKey? left,
                FrameworkKey? right) => !(left == right);

        /// <summary>
        /// ReferenceEquals covers the case of two nulls and the case of one instance. A null left
        /// with a non-null right gives false, and Equals is never called on null.
        /// </summary>
        public static
            bool operator ==(
                FrameworkKey? left,
                FrameworkKey? right) =>
            ReferenceEquals(left, right) ||
            left is not null && left.Equals(right);

        public override int GetHashCode()
        {
            // A null Parent adds 0. Otherwise the parent's own hash is used, so the hash covers
            // every key up the chain.
            return (((((EqualityComparer<Type>.Default.GetHashCode(EqualityContract()) * -1521134295 +
                EqualityComparer<string>.Default.GetHashCode(Name)) * -1521134295 +
                EqualityComparer<string>.Default.GetHashCode(Subkey)) * -1521134295 +
                EqualityComparer<string>.Default.GetHashCode(Label)) * -1521134295 +
                EqualityComparer<Version>.Default.GetHashCode(Version)) * -1521134295 +
                EqualityComparer<bool>.Default.GetHashCode(IsDefault)) * -1521134295 +
                EqualityComparer<FrameworkKey>.Default.GetHashCode(Parent!);
        }

        /// <summary>
        /// For objects of any other type, as yields null, and Equals(FrameworkKey?) then returns
        /// false.
        /// </summary>
        public override bool Equals(object? obj) => Equals(obj as FrameworkKey);

        public bool Equals(FrameworkKey? other)
        {
            if (ReferenceEquals(this, other))
                return true;

            // The Parent comparison calls this method again, so the work grows with the length of
            // the parent chain.
            return
                other is not null &&
                EqualityContract() == other.EqualityContract() &&
                EqualityComparer<string>.Default.Equals(Name, other.Name) &&
                EqualityComparer<string>.Default.Equals(Subkey, other.Subkey) &&
                EqualityComparer<string>.Default.Equals(Label, other.Label) &&
                EqualityComparer<Version>.Default.Equals(Version, other.Version) &&
                EqualityComparer<bool>.Default.Equals(IsDefault, other.IsDefault) &&
                EqualityComparer<FrameworkKey>.Default.Equals(Parent!, other.Parent!);
        }
    }
}

/*
 * An immutable value type that bundles a name, a version, a label, a build version and an optional
 * runtime entry, with value equality over all five fields. ToString opens with text from
 * TextTable, has AppendFields write each field after its own TextTable separator, and closes with
 * a brace. Equality, inequality and the hash code all use the same five fields in the same order,
 * so descriptors that compare equal also hash alike.
 */
using System;
using System.Collections.Generic;
using System.Text;

static partial class FrameworkDetection
{
    readonly struct FrameworkDescriptor : IEquatable<FrameworkDescriptor>
    {
        public FrameworkDescriptor(
            string name,
            Version version,
            string label,
            Version build,
            IRuntimeEntry? source = null)
        {
            Name = name;
            Version = version;

            Label = label;
            Build = build;

            Source = source;
        }

        public string Name { get; init; }

        public Version Version { get; init; }

        public string Label { get; init; }

        public Version Build { get; init; }

        public IRuntimeEntry? Source { get; init; }

        #region Formatting

        public override string ToString()
        {
            var sb = new StringBuilder(TextTable.jt(1291590110));
            sb.Append(TextTable.jt(1291588852));

            // AppendFields returns true in every case, so a space always comes before the closing
            // brace.
            if (AppendFields(sb))
                sb.Append(' ');

            sb.Append('}');
            return sb.ToString();
        }

        bool AppendFields(StringBuilder sb)
        {
            sb.Append(TextTable.jt(1291589946));
            sb.Append((object)Name);
            sb.Append(TextTable.jt(1291589909));
            sb.Append(Version);
            sb.Append(TextTable.jt(1291589890));
            sb.Append((object)Label);
            sb.Append(TextTable.jt(1291590057));
            sb.Append(Build);
            sb.Append(TextTable.jt(1291590013));
            // A null Source adds nothing here, because StringBuilder.Append(object) skips null.
            sb.Append(Source);

            return true;
        }

        #endregion

        #region Comparison

        public static
            bool operator !=(
                FrameworkDescriptor left,
                FrameworkDescriptor right) => !(left == right);

        public static
            bool operator ==(
                FrameworkDescriptor left,
                FrameworkDescriptor right) => left.Equals(right);

        public override int GetHashCode()
        {
            // The hash starts from Name, then for each next field multiplies the running value by
            // -1521134295 and adds that field's hash. A null field, such as a missing Source, adds
            // 0; the ! only silences the nullable warning.
            return (((EqualityComparer<string>.Default.GetHashCode(Name) * -1521134295 +
                EqualityComparer<Version>.Default.GetHashCode(Version)) * -1521134295 +
                EqualityComparer<string>.Default.GetHashCode(Label)) * -1521134295 +
                EqualityComparer<Version>.Default.GetHashCode(Build)) * -1521134295 +
                EqualityComparer<IRuntimeEntry>.Default.GetHashCode(Source!);
        }

        public override bool Equals(object? obj) => obj is FrameworkDescriptor other && Equals(other);

        public bool Equals(FrameworkDescriptor other)
        {
            // The check stops at the first field that differs. Version values are compared by
            // value, while Source is compared through its own Equals.
            return
                EqualityComparer<string>.Default.Equals(Name, other.Name) &&
                EqualityComparer<Version>.Default.Equals(Version, other.Version) &&
                EqualityComparer<string>.Default.Equals(Label, other.Label) &&
                EqualityComparer<Version>.Default.Equals(Build, other.Build) &&
                EqualityComparer<IRuntimeEntry>.Default.Equals(Source!, other.Source!);
        }

        #endregion

        /// <summary>
        /// The name is not Deconstruct, so tuple syntax such as var (a, b, c, d, e) = x cannot use
        /// it; callers must call it and pass out arguments.
        /// </summary>
        public void Decompose(
            out string name,
            out Version version,
            out string label,
            out Version build,
            out IRuntimeEntry? source)
        {
            name = Name;
            version = Version;
            label = Label;
            build = Build;
            source = Source;
        }
    }
}

/*
 * Wraps a code string in a value type whose equality, hash and operators all compare the text
 * ordinally and case-sensitively, so "{A}" and "{a}" are different codes. default(UpgradeCode)
 * skips the constructor: its Code is null, two defaults are equal and hash to 0, and ToString and
 * the string conversion both give null.
 */
namespace RENLEREN.Core.Objects.Shared
{
    /// <summary>
    /// The code that identifies an object (for example "{GUID}"); compared by value, and the
    /// default value has no code.
    /// </summary>
    public readonly struct UpgradeCode : IEquatable<UpgradeCode>
    {
        public UpgradeCode(string code)
        {
            Guard.Argument(code, nameof(code)).Against.NullOrWhiteSpace();

            Code = code;
        }

        public string Code { get; }

        public bool Equals(UpgradeCode other)
        {
            return string.Equals(Code, other.Code, StringComparison.Ordinal);
        }

        public override bool Equals(object obj)
        {
            return obj is UpgradeCode other && Equals(other);
        }

        public override int GetHashCode()
        {
            // StringComparer.Ordinal.GetHashCode throws on null, so the default value gets 0 here
            // instead.
            return Code is null ? 0 : StringComparer.Ordinal.GetHashCode(Code);
        }

        public override string ToString()
        {
            return Code;
        }

        public static bool operator ==(UpgradeCode left, UpgradeCode right) => left.Equals(right);

        public static bool operator !=(UpgradeCode left, UpgradeCode right) => !left.Equals(right);

        public static implicit operator string(UpgradeCode upgradeCode) => upgradeCode.Code;
    }
}

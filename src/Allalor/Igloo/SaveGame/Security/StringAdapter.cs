namespace Allalor.Igloo.SaveGame.Security
{
    /// <summary>
    /// Holds a passkey. A string converts to it implicitly; getting the string back takes an
    /// explicit cast. The default value holds no passkey and casts back to <c>null</c>.
    /// </summary>
    public struct StringAdapter
    {
        private readonly string mValue;

        private StringAdapter(string aValue)
        {
            mValue = aValue;
        }

        public static implicit operator StringAdapter(string aValue)
        {
            return new StringAdapter(aValue);
        }

        public static explicit operator string(StringAdapter aAdapter)
        {
            return aAdapter.mValue;
        }
    }
}

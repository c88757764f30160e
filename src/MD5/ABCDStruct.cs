namespace MD5
{
    /// <summary>
    ///     structure to store temporary ABCD values
    /// </summary>
    internal struct ABCDStruct
    {
        public uint A;
        public uint B;
        public uint C;
        public uint D;
    }
}

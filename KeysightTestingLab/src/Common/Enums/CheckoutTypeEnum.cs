namespace Keysight.TestingLab.Common.Enums
{
    public enum CheckoutTypeEnum
    {
        /// <summary>
        ///   需Check out指定Product
        /// </summary>
        SINGLE,
        /// <summary>
        ///   Check out所有的Product
        /// </summary>
        ALL,
        /// <summary>
        ///   Check out其中的1個Product即可
        /// </summary>
        ANY,
    }
}

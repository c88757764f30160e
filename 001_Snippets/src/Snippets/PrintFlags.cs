using TordeNo;
namespace Snippets
{
    /// <summary>
    /// Bit flags that can be combined; 16 is not used.
    /// </summary>
    public enum PrintFlags : int
    {
        None = 0,
        Centered = 1,
        Colorize = 2,
        Alpha = 4,
        RightAlign = 8,
        Scale = 32,
        FixedFont = 64
    }
}

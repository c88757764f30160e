using TordeNo;
namespace Snippets
{
    /// <summary>
    /// Bit flags that can be combined.
    /// </summary>
    public enum PrintFlags : int
    {
        None = 0,
        Centered = 1,
        Middle = 16,
        LetterSpacing = 128,
        Colorize = 2,
        Alpha = 4,
        RightAlign = 8,
        Scale = 32,
        FixedFont = 64
    }
}

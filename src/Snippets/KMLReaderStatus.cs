/*
 * Status codes, where each KMLR_ member is followed by a shorter alias with the same value, so
 * KMLR_EOF and Eof compare equal.
 */
namespace Snippets
{
    public enum KMLReaderStatus
    {
        KMLR_OK,
        Ok = KMLR_OK,
        KMLR_EOF,
        Eof = KMLR_EOF,
        KMLR_WRONG_EOF,
        WrongEOF = KMLR_WRONG_EOF,
        KMLR_ERROR,
        Error = KMLR_ERROR,
        KMLR_KEY_TOO_BIG,
        KeyTooBig = KMLR_KEY_TOO_BIG,
        KMLR_LENGTH_TOO_BIG,
        LengthTooBig = KMLR_LENGTH_TOO_BIG
    }
}

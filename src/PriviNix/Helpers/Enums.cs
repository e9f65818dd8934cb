/*
 * Declares two enums of media kinds: file types, and modes that add Map and Signature.
 */
namespace PriviNix.Services
{
    public enum MGFileType
    {
        Image,
        Video,
        Audio,
        Pdf
    }
}

namespace PriviNix.Models
{
    public enum ModeTypeEnum
    {
        Photo,
        Video,
        Map,
        Signature,
        Audio,
        Pdf
    }
}

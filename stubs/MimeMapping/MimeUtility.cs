// Stand-in for the MimeMapping package's MimeUtility: the content type of a file name,
// handed on to System.Web.MimeMapping.
namespace MimeMapping;

public static class MimeUtility
{
    public static string GetMimeMapping(string file) => System.Web.MimeMapping.GetMimeMapping(file);
}

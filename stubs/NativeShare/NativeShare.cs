// Stand-in for the NativeShare plugin (global NativeShare): the share sheet is not shown; what would
// be shared is written to the log.
using System.Collections.Generic;

public class NativeShare
{
    private readonly List<string> _files = new List<string>();
    private string _subject = "";
    private string _text = "";
    private string _title = "";

    public NativeShare AddFile(string filePath, string mime = null)
    {
        if (!string.IsNullOrEmpty(filePath))
        {
            _files.Add(filePath + (mime == null ? "" : " (" + mime + ")"));
        }
        return this;
    }

    public NativeShare SetSubject(string subject)
    {
        _subject = subject ?? "";
        return this;
    }

    public NativeShare SetText(string text)
    {
        _text = text ?? "";
        return this;
    }

    public NativeShare SetTitle(string title)
    {
        _title = title ?? "";
        return this;
    }

    public void Share()
    {
        UnityEngine.Debug.Log("[NativeShare] share \"" + _title + "\": subject \"" + _subject + "\", text \"" + _text + "\", files: " + string.Join(", ", _files));
    }
}

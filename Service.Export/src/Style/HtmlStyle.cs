namespace Service.Export.Style
{
    /// <summary>
    /// The style sheet of the HTML exports (put in place of REPLACE_STYLE).
    /// </summary>
    public static class HtmlStyle
    {
        public static string GetHtmlStyle()
        {
            return @"body{font-family:Segoe UI,Arial,sans-serif;background:#f0f2f5;margin:0;padding:16px;color:#222}
h1{font-size:18px}
.msg{max-width:70%;margin:6px 0;padding:8px 12px;border-radius:8px;background:#fff;clear:both}
.LEFT{float:left}.RIGHT{float:right;background:#dcf8c6}.CENTER{margin:6px auto;text-align:center;background:#e1f3fb;float:none}
.time{font-size:11px;color:#888;margin-top:4px}
img,video{max-width:100%}
table{border-collapse:collapse;background:#fff}td,th{border:1px solid #ccc;padding:4px 8px;text-align:left}";
        }
    }
}

// Stand-in for Mono.Android: Android.Text (HTML text without its tags, spans).
using System.Text.RegularExpressions;
using Java.Lang;

namespace Android.Text
{
    public interface ISpanned : ICharSequence
    {
    }

    public enum SpanTypes
    {
        ExclusiveExclusive = 33
    }

    public class SpannableString : ISpanned
    {
        readonly string text;

        public SpannableString(string text)
        {
            this.text = text;
        }

        public int Length()
        {
            return text.Length;
        }

        public void SetSpan(object what, int start, int end, SpanTypes flags)
        {
        }

        public override string ToString()
        {
            return text;
        }
    }

    public static class Html
    {
        public static ISpanned FromHtml(string source)
        {
            return new SpannableString(System.Net.WebUtility.HtmlDecode(Regex.Replace(source, "<[^>]*>", "")));
        }
    }
}

namespace Android.Text.Style
{
    public class UnderlineSpan
    {
    }
}

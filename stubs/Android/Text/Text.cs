// Stand-in for Mono.Android: Android.Text (HTML text without its tags).
using System.Text.RegularExpressions;
using Java.Lang;

namespace Android.Text
{
    public interface ISpanned : ICharSequence
    {
    }

    public class SpannableString : ISpanned
    {
        readonly string text;

        public SpannableString(string text)
        {
            this.text = text;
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
            // <br> and <p> leave no line break here, unlike Android.
            return new SpannableString(System.Net.WebUtility.HtmlDecode(Regex.Replace(source, "<[^>]*>", "")));
        }
    }
}

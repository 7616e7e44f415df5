// Stand-in for the Java.Lang and Java.IO bindings: the base object of every Android type, and a file path.
namespace Java.Lang
{
    /// <summary>
    /// The root of the Android types. A string converts to one, as the binding converts it to a
    /// java.lang.String, and ToString gives that text back.
    /// </summary>
    public class Object
    {
        private readonly string _text;

        public Object()
        {
        }

        private Object(string text)
        {
            _text = text;
        }

        public static implicit operator Object(string text) => text == null ? null : new Object(text);

        public override string ToString() => _text ?? GetType().FullName;
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path)
        {
            AbsolutePath = System.IO.Path.GetFullPath(path);
        }

        internal string AbsolutePath { get; }

        public override string ToString() => AbsolutePath;
    }
}

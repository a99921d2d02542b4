// Stand-in for Game Creator's editor attributes, icons and color themes (GameCreator.Runtime.Common): data only.
using System;

namespace GameCreator.Runtime.Common
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class TitleAttribute : Attribute
    {
        /// <summary>
        /// Each attribute constructor here drops its arguments, so reflection reads back no title,
        /// text or version, unlike Game Creator's attributes, which keep them.
        /// </summary>
        public TitleAttribute(string title) { }
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class DescriptionAttribute : Attribute
    {
        public DescriptionAttribute(string description) { }
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class CategoryAttribute : Attribute
    {
        public CategoryAttribute(string category) { }
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = true)]
    public class ParameterAttribute : Attribute
    {
        public ParameterAttribute(string name, string description) { }
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class KeywordsAttribute : Attribute
    {
        public KeywordsAttribute(params string[] keywords) { }
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class ImageAttribute : Attribute
    {
        public ImageAttribute(Type image, ColorTheme.Type color) { }
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class VersionAttribute : Attribute
    {
        public VersionAttribute(int major, int minor, int patch) { }
    }

    public static class ColorTheme
    {
        public enum Type { TextNormal, Orange }
    }

    public class IconCubeSolid { }
    public class IconDiskSolid { }
}

// Stand-in for Game Creator's editor attributes, icons and color themes (GameCreator.Runtime.Common): data only.
using System;

namespace GameCreator.Runtime.Common
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class TitleAttribute : Attribute
    {
        public string Title { get; }
        public TitleAttribute(string title) { Title = title; }
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class DescriptionAttribute : Attribute
    {
        public string Description { get; }
        public DescriptionAttribute(string description) { Description = description; }
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class CategoryAttribute : Attribute
    {
        public string Category { get; }
        public CategoryAttribute(string category) { Category = category; }
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = true)]
    public class ParameterAttribute : Attribute
    {
        public string Name { get; }
        public string Description { get; }
        public ParameterAttribute(string name, string description) { Name = name; Description = description; }
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class KeywordsAttribute : Attribute
    {
        public string[] Keywords { get; }
        public KeywordsAttribute(params string[] keywords) { Keywords = keywords; }
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class ImageAttribute : Attribute
    {
        public Type Image { get; }
        public ColorTheme.Type Color { get; }
        public ImageAttribute(Type image, ColorTheme.Type color) { Image = image; Color = color; }
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class VersionAttribute : Attribute
    {
        public int Major { get; }
        public int Minor { get; }
        public int Patch { get; }
        public VersionAttribute(int major, int minor, int patch) { Major = major; Minor = minor; Patch = patch; }
    }

    public static class ColorTheme
    {
        public enum Type { TextNormal, Orange }
    }

    public class IconCubeSolid { }
    public class IconDiskSolid { }
}

using System;
using Xamarin.Forms;

namespace Caltalia.XF.Extensions
{
    /// <summary>
    /// Button轴
    /// </summary>
    public static class ButtonExtensions
    {
        /// <summary>
        /// 执行代码
        /// </summary>
        public static T Command<T>(this T d, Action action) where T : Button => d.With(a => a.Command = new Command(action));

        /// <summary>
        /// 文本
        /// </summary>
        public static T Text<T>(this T d, string v) where T : Button => d.With(a => a.Text = v);

        /// <summary>
        /// 文本颜色
        /// </summary>
        public static T TextColor<T>(this T d, Color v) where T : Button => d.With(a => a.TextColor = v);

        /// <summary>
        /// 字体大小
        /// </summary>
        public static T FontSize<T>(this T d, double v) where T : Button => d.With(a => a.FontSize = v);

        /// <summary>
        /// 字体大小
        /// </summary>
        public static T FontSize<T>(this T d, NamedSize v) where T : Button => d.With(a => a.FontSize = Device.GetNamedSize(v, typeof(Label)));

        /// <summary>
        /// 字体
        /// </summary>
        public static T FontFamily<T>(this T d, string v) where T : Button => d.With(a => a.FontFamily = v);

        /// <summary>
        /// 字体样式
        /// </summary>
        public static T FontAttributes<T>(this T d, FontAttributes v) where T : Button => d.With(a => a.FontAttributes = v);

        /// <summary>
        /// 边框色
        /// </summary>
        public static T BorderColor<T>(this T d, Color v) where T : Button => d.With(a => a.BorderColor = v);

        /// <summary>
        /// 边框宽度
        /// </summary>
        public static T BorderWidth<T>(this T d, double v) where T : Button => d.With(a => a.BorderWidth = v);

        /// <summary>
        /// 圆角
        /// </summary>
        public static T CornerRadius<T>(this T d, int v) where T : Button => d.With(a => a.CornerRadius = v);

        /// <summary>
        /// 文本绑定
        /// </summary>
        public static T TextBinding<T>(this T d, string name, IValueConverter converter = null) where T : Button => d.With(a => a.SetBinding(Button.TextProperty, name, converter: converter));

        /// <summary>
        /// 文本颜色绑定
        /// </summary>
        public static T TextColorBinding<T>(this T d, string name, IValueConverter converter = null) where T : Button => d.With(a => a.SetBinding(Button.TextColorProperty, name, converter: converter));

        /// <summary>
        /// 执行绑定
        /// </summary>
        public static T CommandBinding<T>(this T d, string name, IValueConverter converter = null) where T : Button => d.With(a => a.SetBinding(Button.CommandProperty, name, converter: converter));
    }
}

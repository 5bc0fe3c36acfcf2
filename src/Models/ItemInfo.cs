/*
 * Turns the key/value pairs of one config pack into a clickable tile. ItemInfo is filled by
 * MainWindow's parser, and then GetRowElement builds a Grid with optional margin, size, background
 * image, title and message. Text keys have "_jp" or "_en" suffixes, chosen by the installed UI
 * culture. When all four click keys are present, the tile's Tag carries them joined with '|', and
 * MainWindow.GridCol_MouseDown reads them back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Documents;
using System.Globalization;
using System.Windows.Input;

namespace AddOnPack.Models
{
    /// <summary>
    /// Keys and values are the raw strings from the config lines, compared case-sensitively.
    /// </summary>
    public class ItemInfo : Dictionary<string, string>
    {
        public UIElement GetRowElement()
        {
            // Returning null tells MainWindow to skip this pack.
            if (this.Count == 0)
            {
                return null;
            }
            // A pack appears only when it has exactly "enable=1", and any other value hides it.
            if (!this.ContainsKey("enable") || this["enable"] != "1")
            {
                return null;
            }
            // Only Japanese installs get "jp" keys, and every other culture falls back to "en".
            var lang = CultureInfo.InstalledUICulture.Name == "ja-JP" ? "jp" : "en";
            var col = new Grid();
            col.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            col.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            int work;
            int margin_left;
            int margin_top;
            // The margin is applied only when both margin_top and margin_left parse, and right and
            // bottom stay 0.
            if (this.ContainsKey("margin_top") && this.ContainsKey("margin_left")
                && int.TryParse(this["margin_top"], out margin_top) && int.TryParse(this["margin_left"], out margin_left))
            {
                col.Margin = new Thickness(margin_left, margin_top, 0, 0);
            }
            if (this.ContainsKey("width"))
            {
                // An empty value keeps the default of 100, but a non-numeric value makes TryParse
                // set work to 0. For example, "width=" gives 100 and "width=abc" gives 0.
                work = 100;
                if (!string.IsNullOrEmpty(this["width"]))
                {
                    int.TryParse(this["width"], out work);
                }
                col.Width = work;
            }
            if (this.ContainsKey("height"))
            {
                work = 100;
                if (!string.IsNullOrEmpty(this["height"]))
                {
                    int.TryParse(this["height"], out work);
                }
                col.Height = work;
            }
            if (this.ContainsKey("background") && !string.IsNullOrEmpty(this["background"]))
            {
                // A missing image file leaves the tile without a background, and no error is
                // raised.
                var path = Path.Combine(Environment.CurrentDirectory, this["background"]);
                if (File.Exists(path))
                {
                    var ib = new ImageBrush();
                    ib.ImageSource = new BitmapImage(new System.Uri(path));
                    col.Background = ib;
                }
            }

            // For example, on a "ja-JP" install this looks up "title_jp".
            var key = "title_" + lang;
            if (this.ContainsKey(key) && !string.IsNullOrEmpty(this[key]))
            {
                var txt = new TextBlock();
                txt.FontFamily = new System.Windows.Media.FontFamily("Segoe UI");
                txt.FontSize = 21d;
                txt.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                txt.Inlines.Add(new Bold(new Run(this[key])));
                if (this.ContainsKey("title_color") && !string.IsNullOrEmpty(this["title_color"]))
                {
                    try
                    {
                        txt.Foreground = (new BrushConverter()).ConvertFrom(this["title_color"]) as SolidColorBrush;
                    }
                    catch
                    {
                    }
                }
                // Expects left,top,right,bottom, for example "0,5,0,10". Any other count or a
                // non-integer part leaves the default margin.
                if (this.ContainsKey("title_margin") && !string.IsNullOrEmpty(this["title_margin"]))
                {
                    var thic = this["title_margin"].Split(new char[] { ',' });
                    int right, bottom;
                    if (thic.Length == 4 && int.TryParse(thic[0], out margin_left) && int.TryParse(thic[1], out margin_top) && int.TryParse(thic[2], out right) && int.TryParse(thic[3], out bottom))
                    {
                        txt.Margin = new Thickness(margin_left, margin_top, right, bottom);
                    }
                }
                col.Children.Add(txt);
            }
            key = "message_" + lang;
            if (this.ContainsKey(key) && !string.IsNullOrEmpty(this[key]))
            {
                var txt = new TextBlock();
                txt.FontFamily = new System.Windows.Media.FontFamily("Segoe UI");
                txt.FontSize = 12d;
                txt.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                txt.TextAlignment = TextAlignment.Center;
                // Splits on the two characters backslash and r written literally in the config,
                // not on a carriage return. For example, "One\rTwo" becomes two lines joined by a
                // LineBreak.
                var lines = this[key].Split(new string[] { @"\r" }, StringSplitOptions.None);
                for (int i = 0; i < lines.Length; i++)
                {
                    if (i > 0)
                    {
                        txt.Inlines.Add(new LineBreak());
                    }
                    txt.Inlines.Add(new Run(lines[i]));
                }
                if (this.ContainsKey("message_color") && !string.IsNullOrEmpty(this["message_color"]))
                {
                    try
                    {
                        txt.Foreground = (new BrushConverter()).ConvertFrom(this["message_color"]) as SolidColorBrush;
                    }
                    catch
                    {
                    }
                }
                if (this.ContainsKey("message_margin") && !string.IsNullOrEmpty(this["message_margin"]))
                {
                    var thic = this["message_margin"].Split(new char[] { ',' });
                    int right, bottom;
                    if (thic.Length == 4 && int.TryParse(thic[0], out margin_left) && int.TryParse(thic[1], out margin_top) && int.TryParse(thic[2], out right) && int.TryParse(thic[3], out bottom))
                    {
                        txt.Margin = new Thickness(margin_left, margin_top, right, bottom);
                    }
                }
                col.Children.Add(txt);
            }
            // All four keys must exist, but error_action may be empty, in which case the handler
            // starts nothing for it.
            if (this.ContainsKey("check") && ContainsKey("check_x64") && ContainsKey("action") && ContainsKey("error_action"))
            {
                // The order must match the parts[0..3] indexing in MainWindow.GridCol_MouseDown.
                col.Tag = string.Format("{0}|{1}|{2}|{3}", this["check"], this["check_x64"], this["action"], this["error_action"]);
                col.Cursor = Cursors.Hand;
                col.MouseDown += new MouseButtonEventHandler(MainWindow.GridCol_MouseDown);
            }
            // A tile with no recognized keys besides "enable" is still returned as an empty Grid.
            return col;
        }
    }
}

/*
 * Builds a launcher window from the file config.ini in the working directory, then runs programs
 * when the user clicks its tiles. The constructor parses the file: the "[window" section sets the
 * window's size, title, colors and background, and each "[pack" section is collected into an
 * ItemInfo. Each ItemInfo then builds its own tile, and the tile is added to grdMain. A tile click
 * checks two LocalMachine registry keys and starts one of two commands. Dragging with the left
 * button moves the window, and the close image ends the process.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using AddOnPack.Models;

namespace AddOnPack
{
	/// <summary>
	/// MainWindow.xaml の相互作用ロジック
	/// </summary>
	public partial class MainWindow : Window
	{
		/// <summary>
		/// Holds one ItemInfo per "[pack" section that had at least one key, in file order.
		/// </summary>
		private List<ItemInfo> lstConfig = null;
		/// <summary>
		/// Set while lines belong to the "[window" section, so they set window properties instead
		/// of pack keys.
		/// </summary>
		private bool flagWnd = false;
		public MainWindow()
		{
			InitializeComponent();
			this.lstConfig = new List<ItemInfo>();
			if (File.Exists("config.ini"))
			{
				// The file is split only on CRLF, so a file with LF-only line endings is read as a
				// single line.
				var lines = File.ReadAllText("config.ini").Split(new string[] { "\r\n" }, StringSplitOptions.None);
				ItemInfo item = null;
				foreach (var line in lines)
				{
					if (string.IsNullOrEmpty(line))
					{
						continue;
					}
					// Section headers are matched by prefix, so "[pack1]" and "[pack_a]" each
					// start a new pack.
					if (line.StartsWith("[window"))
					{
						flagWnd = true;
					}
					else if (line.StartsWith("[pack"))
					{
						flagWnd = false;
						// Stores the previous pack before starting a new one. A pack with no keys
						// is dropped.
						if (item != null && item.Count > 0)
						{
							lstConfig.Add(item);
						}
						item = new ItemInfo();
					}
					else
					{
						if (flagWnd)
						{
							// Only split[1] is used as the value, so "title=a=b" sets the title to
							// "a".
							var split = line.Split(new char[] { '=' });
							if (split.Length < 2)
							{
								continue;
							}
							int work = 0;
							switch (split[0])
							{
							case "width":
								// Inside the switch, this continue skips to the next line of the
								// file.
								if (!int.TryParse(split[1], out work))
								{
									continue;
								}
								this.Width = work;
								break;
							case "height":
								if (!int.TryParse(split[1], out work))
								{
									continue;
								}
								this.Height = work;
								break;
							case "title":
								this.txtTitle.Text = split[1];
								break;
							case "title_color":
								if (string.IsNullOrEmpty(split[1]))
								{
									continue;
								}
								try
								{
									this.txtTitle.Foreground = (new BrushConverter()).ConvertFrom(split[1]) as SolidColorBrush;
								}
								catch
								{
								}
								break;
							case "back_color":
								if (string.IsNullOrEmpty(split[1]))
								{
									continue;
								}
								try
								{
									this.Background = (new BrushConverter()).ConvertFrom(split[1]) as SolidColorBrush;
								}
								catch
								{
								}
								break;
							case "background":
								if (string.IsNullOrEmpty(split[1]))
								{
									continue;
								}
								// The path is resolved against the current directory, not the
								// executable's folder.
								var path = Path.Combine(Environment.CurrentDirectory, split[1]);
								if (!File.Exists(path))
								{
									continue;
								}
								var ib = new ImageBrush();
								ib.ImageSource = new BitmapImage(new Uri(path));
								this.Background = ib;
								break;
							}
							continue;
						}
						// Key lines that come before any section header are ignored.
						if (item != null)
						{
							var split = line.Split(new char[] { '=' });
							// The first occurrence of a key in a pack wins, and later duplicates
							// are skipped.
							if (split.Length >= 2 && !item.ContainsKey(split[0]))
							{
								item.Add(split[0], split[1]);
							}
						}
					}
				}
				// Stores the last pack, because no following "[pack" header triggers its flush.
				if (item != null && item.Count > 0)
				{
					lstConfig.Add(item);
				}
			}
			foreach (var item in lstConfig)
			{
				var elem = item.GetRowElement();
				if (elem != null)
				{
					// Every tile goes in grid row 1 and is positioned only by its own margins.
					elem.SetValue(Grid.RowProperty, 1);
					this.grdMain.Children.Add(elem);
				}
			}
		}
		/// <summary>
		/// マウスボタンが押されたときに起動
		/// </summary>
		public static void GridCol_MouseDown(object sender, MouseButtonEventArgs e)
		{
			// This handler is static and is attached by ItemInfo to every tile that has a click
			// action.
			if (!(sender is Grid))
			{
				return;
			}
			var grid = sender as Grid;
			if (grid.Tag == null)
			{
				return;
			}
			// The Tag has the form check|check_x64|action|error_action. A value containing '|'
			// changes the part count, so the click is ignored.
			var parts = grid.Tag.ToString().Split(new char[] { '|' });
			if (parts.Length != 4)
			{
				return;
			}
			var x86 = Registry.LocalMachine.OpenSubKey(parts[0]);
			var x64 = Registry.LocalMachine.OpenSubKey(parts[1]);
			// When neither key exists, action is started, and error_action is tried only if that
			// fails. When either key exists, only error_action is started.
			if (x64 == null && x86 == null)
			{
				try
				{
					Process.Start(parts[2]);
				}
				catch
				{
					try
					{
						if (!string.IsNullOrEmpty(parts[3]))
						{
							Process.Start(parts[3]);
						}
					}
					catch
					{
					}
				}
			}
			else
			{
				try
				{
					if (!string.IsNullOrEmpty(parts[3]))
					{
						Process.Start(parts[3]);
					}
				}
				catch
				{
				}
			}
			// Registry keys are released after Process.Start returns.
			x64?.Dispose();
			x86?.Dispose();
		}

		private void grdMain_MouseMove(object sender, MouseEventArgs e)
		{
			if (e.LeftButton == MouseButtonState.Pressed)
			{
				if (this.WindowState == System.Windows.WindowState.Normal)
				{
					this.DragMove();
				}
			}
		}

		private void imgClose_MouseDown(object sender, MouseButtonEventArgs e)
		{
			Environment.Exit(Environment.ExitCode);
		}
	}
}

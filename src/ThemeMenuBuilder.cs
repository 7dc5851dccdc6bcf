/*
 * Fills a WPF context menu with a disabled header, a separator and one styled entry per reading
 * theme (normal, sepia, night, dark), then opens it at the clicked button. Clearing the items
 * first lets the same menu be rebuilt on every call. All theme entries share the caller's click
 * handler, so that handler has to work out which entry was clicked.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using App.Ui;

internal sealed class ThemeMenuBuilder {
	public ThemeMenuBuilder() {
	}

	//创建菜单
	public static void ShowThemeMenu(
			System.Windows.Controls.ContextMenu contextMenu,
			System.Windows.Controls.Button sender,
			ReadingTheme userMode,
			RoutedEventHandler callback) {
		//样式
		var contextMenuStyle = Application.Current.FindResource("customContextMenu") as Style;
		contextMenu.Style = contextMenuStyle;
		contextMenu.Items.Clear();

		var menuStyle = Application.Current.FindResource("customMenuItem") as Style;
		var mm = new MenuItem{
			Header = "Reader mode switch".Localize(),
			IsEnabled = false,
		};

		var mm_sep = new Separator();
		contextMenu.Items.Add(mm);
		contextMenu.Items.Add(mm_sep);

		List<ReadingTheme> tools = new List<ReadingTheme>();
		tools.Add(ReadingTheme.normal);
		tools.Add(ReadingTheme.sepia);
		tools.Add(ReadingTheme.night);
		tools.Add(ReadingTheme.dark);

		foreach(var tool in tools){
			var items = new System.Windows.Controls.MenuItem();
			items.Header = tool.ToString().Localize();// 阅读器模式
			items.Click += callback;
			items.Style = menuStyle;
			// Every entry receives the localized name of userMode rather than its own theme's
			// name.
			AppHelpers.SetMenuIcon(items, userMode.ToString().Localize());
	
			contextMenu.Items.Add(items);
		}

		//放置目标
		contextMenu.PlacementTarget = sender;

		//显示
		contextMenu.IsOpen = true;
	}
}

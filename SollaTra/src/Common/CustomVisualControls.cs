/*
 * Helpers that build WPF grid layouts in code. They add column and row definitions, shaded row
 * bands, text blocks and named buttons at given cells, and they paint a grey hint behind empty
 * find and replace boxes. Elements are placed through the Grid.SetRow and Grid.SetColumn attached
 * properties on the grid passed in, so a child whose row or column exceeds the definitions falls
 * into the last one.
 */
using LorsaNex;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace SollaTra.Common
{
    /// <summary>
    /// Builds the rows of the grids that the windows fill in code.
    /// </summary>
    public static class CustomVisualControls
    {
        public static void addColumnsToGrid(Grid grid, int count, List<GridLength> widths)
        {
            for (int i = 0; i < count; i++)
            {
                // When count exceeds the list, the last width repeats: widths [Auto, *] with count
                // 4 give Auto, *, *, *. An empty list throws as soon as count is positive, because
                // index -1 is read.
                grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = widths[i < widths.Count ? i : widths.Count - 1] });
            }
        }

        public static void addRowsToGrid(Grid grid, int count, List<GridLength> heights)
        {
            for (int i = 0; i < count; i++)
            {
                // Heights follow the same rule, with the last one repeating.
                grid.RowDefinitions.Add(new RowDefinition() { Height = heights[i < heights.Count ? i : heights.Count - 1] });
            }
        }

        /// <summary>
        /// A light band behind the row, across the given number of columns.
        /// </summary>
        public static void addAlternativeRowShading(Grid grid, int row, int columns, int height = 0)
        {
            Border band = new Border() { Background = new SolidColorBrush(Color.FromRgb(0xEE, 0xF2, 0xF7)) };
            // Zero leaves the height unset, so the band stretches over the whole row.
            if (height > 0) band.Height = height;
            Grid.SetRow(band, row);
            Grid.SetColumnSpan(band, columns);
            // Inserted as the first child so it is drawn beneath the row's text and buttons,
            // whether they were added before or after.
            grid.Children.Insert(0, band);
        }

        public static void addTextBlockToGrid(string text, Grid grid, int left, int top, int right, int bottom, int column, int row, HorizontalAlignment horizontal, VerticalAlignment vertical)
        {
            TextBlock block = new TextBlock() { Text = text, Margin = new Thickness(left, top, right, bottom), HorizontalAlignment = horizontal, VerticalAlignment = vertical, TextWrapping = TextWrapping.Wrap };
            Grid.SetColumn(block, column);
            Grid.SetRow(block, row);
            grid.Children.Add(block);
        }

        /// <summary>
        /// A button registered under its name in the owner window, so it can be found again.
        /// </summary>
        public static void addButtonToGrid(Grid grid, int left, int top, int right, int bottom, string content, string name, string tag, RoutedEventHandler click, Window owner, int column, int row)
        {
            Button button = new Button() { Content = content, Name = name, Tag = tag, Margin = new Thickness(left, top, right, bottom), VerticalAlignment = VerticalAlignment.Center };
            button.Click += click;
            Grid.SetColumn(button, column);
            Grid.SetRow(button, row);
            grid.Children.Add(button);
            // RegisterName throws on a name already in the window's namescope, so a name left by
            // an earlier build of the grid is released first.
            if (owner.FindName(name) != null) owner.UnregisterName(name);
            owner.RegisterName(name, button);
        }

        /// <summary>
        /// An empty find or replace box shows in grey how its text is read: as text, a regular
        /// expression or wildcards.
        /// </summary>
        public static void setTextBoxWatermarkBackground(TextBox textBox, parameters parameter)
        {
            if (!string.IsNullOrEmpty(textBox.Text) || parameter == null)
            {
                textBox.ClearValue(Control.BackgroundProperty);
                return;
            }
            BindingExpression binding = textBox.GetBindingExpression(TextBox.TextProperty);
            // A box bound to TextToReplace uses the replace flags; any other binding, or none,
            // counts as find.
            bool replace = binding != null && binding.ParentBinding.Path.Path == "TextToReplace";
            bool regex = replace ? parameter.RegExpReplace : parameter.RegExpFind;
            bool wildcards = replace ? parameter.WildCardsReplace : parameter.WildCardsFind;
            // A regular expression takes precedence over wildcards when both flags are set.
            string hint = regex ? "Regular expression" : wildcards ? "Wildcards" : "Text";
            // The hint is a background brush rather than text, so Text stays empty; left-aligned
            // and unstretched, it sits like a placeholder at the start of the box.
            textBox.Background = new VisualBrush(new TextBlock() { Text = hint, Foreground = Brushes.Gray, Margin = new Thickness(3, 0, 0, 0) })
            {
                AlignmentX = AlignmentX.Left,
                AlignmentY = AlignmentY.Center,
                Stretch = Stretch.None
            };
        }
    }
}

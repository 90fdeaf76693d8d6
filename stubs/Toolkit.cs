// Stand-in for the WPF toolkit's IntegerUpDown and CheckListBox (XAML namespace
// http://schemas.xceed.com/wpf/xaml/toolkit), which no registry serves here: two small working
// controls with the members the project's XAML and code use.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Stubs.Toolkit")]

namespace Stubs.Toolkit
{
    /// <summary>
    /// A whole-number box with up and down buttons. Value is kept between Minimum and Maximum
    /// (null means empty) and each change raises ValueChanged with the old and new values.
    /// </summary>
    public class IntegerUpDown : UserControl
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(int?), typeof(IntegerUpDown),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged, CoerceValue));

        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(
            "Minimum", typeof(int), typeof(IntegerUpDown), new PropertyMetadata(int.MinValue, OnLimitChanged));

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(
            "Maximum", typeof(int), typeof(IntegerUpDown), new PropertyMetadata(int.MaxValue, OnLimitChanged));

        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent(
            "ValueChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<object>), typeof(IntegerUpDown));

        private readonly TextBox text = new TextBox { VerticalContentAlignment = VerticalAlignment.Center };

        public IntegerUpDown()
        {
            RepeatButton up = new RepeatButton { Content = "\u25B4", Padding = new Thickness(0), FontSize = 8 };
            RepeatButton down = new RepeatButton { Content = "\u25BE", Padding = new Thickness(0), FontSize = 8 };
            up.Click += (s, e) => Step(1);
            down.Click += (s, e) => Step(-1);
            text.LostFocus += (s, e) => Commit();
            text.KeyDown += (s, e) => { if (e.Key == System.Windows.Input.Key.Enter) Commit(); };

            Grid buttons = new Grid { Width = 16 };
            buttons.RowDefinitions.Add(new RowDefinition());
            buttons.RowDefinitions.Add(new RowDefinition());
            Grid.SetRow(down, 1);
            buttons.Children.Add(up);
            buttons.Children.Add(down);
            DockPanel.SetDock(buttons, Dock.Right);
            DockPanel panel = new DockPanel();
            panel.Children.Add(buttons);
            panel.Children.Add(text);
            Content = panel;
        }

        public int? Value
        {
            get { return (int?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public int Minimum
        {
            get { return (int)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public int Maximum
        {
            get { return (int)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public event RoutedPropertyChangedEventHandler<object> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        /// <summary>
        /// Every click steps by a fixed 1. The toolkit's IntegerUpDown instead steps by the amount
        /// in its Increment property.
        /// </summary>
        private void Step(int delta)
        {
            Value = Value.HasValue ? (int)Math.Max(Math.Min((long)Value.Value + delta, int.MaxValue), int.MinValue) : Math.Max(Minimum, Math.Min(0, Maximum));
        }

        private void Commit()
        {
            int parsed;
            if (string.IsNullOrWhiteSpace(text.Text))
                Value = null;
            else if (int.TryParse(text.Text.Trim(), out parsed))
                Value = parsed;
            ShowValue();
        }

        private void ShowValue()
        {
            text.Text = Value.HasValue ? Value.Value.ToString() : string.Empty;
        }

        private static object CoerceValue(DependencyObject d, object value)
        {
            IntegerUpDown box = (IntegerUpDown)d;
            int? v = (int?)value;
            if (!v.HasValue)
                return null;
            return Math.Max(box.Minimum, Math.Min(v.Value, box.Maximum));
        }

        private static void OnLimitChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.CoerceValue(ValueProperty);
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            IntegerUpDown box = (IntegerUpDown)d;
            box.ShowValue();
            box.RaiseEvent(new RoutedPropertyChangedEventArgs<object>(e.OldValue, e.NewValue, ValueChangedEvent));
        }
    }

    /// <summary>
    /// A list whose items each carry a check box; the checked items are the SelectedItems. The box
    /// is in the item container, so DisplayMemberPath and ItemTemplate still show the item.
    /// </summary>
    public class CheckListBox : ListBox
    {
        /// <summary>
        /// This is a plain ListBox in multiple-selection mode, so checking a box selects its item
        /// through IsSelected. The toolkit's CheckListBox is built on the toolkit's own Selector
        /// instead.
        /// </summary>
        public CheckListBox()
        {
            SelectionMode = SelectionMode.Multiple;
            FrameworkElementFactory check = new FrameworkElementFactory(typeof(CheckBox));
            check.SetBinding(ToggleButton.IsCheckedProperty, new Binding("IsSelected")
            {
                RelativeSource = RelativeSource.TemplatedParent,
                Mode = BindingMode.TwoWay
            });
            check.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));
            Style item = new Style(typeof(ListBoxItem));
            item.Setters.Add(new Setter(Control.TemplateProperty, new ControlTemplate(typeof(ListBoxItem)) { VisualTree = check }));
            ItemContainerStyle = item;
        }
    }
}

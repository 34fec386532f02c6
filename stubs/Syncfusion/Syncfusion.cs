// Stand-in for the Syncfusion WPF controls, which need a paid licence and are not served: only the
// members that the window uses, built on WPF's own controls. The skin manager is no theme engine;
// it only keeps the style set on an element. No licence is registered or checked here.
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.syncfusion.com/wpf", "Syncfusion.Wpf")]

namespace Syncfusion.Wpf
{
    /// <summary>
    /// Shows one of its WizardPage children at a time, under the page's title and above the Help,
    /// Back, Next, Finish and Cancel buttons.
    /// </summary>
    public class WizardControl : Grid
    {
        private readonly TextBlock title = new TextBlock { FontWeight = FontWeights.Bold, Margin = new Thickness(10) };
        private readonly Button help = new Button { Content = "Help" };
        private readonly Button back = new Button { Content = "< Back" };
        private readonly Button next = new Button { Content = "Next >" };
        private readonly Button finish = new Button { Content = "Finish", Visibility = Visibility.Collapsed };
        private readonly Button cancel = new Button { Content = "Cancel" };
        private int current = -1;

        public WizardControl()
        {
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            RowDefinitions.Add(new RowDefinition());
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            foreach (Button button in new[] { help, back, next, finish, cancel })
            {
                button.MinWidth = 75;
                button.Margin = new Thickness(5);
                buttons.Children.Add(button);
            }
            SetRow(buttons, 2);
            Children.Add(title);
            Children.Add(buttons);
            help.Click += (sender, e) => Help?.Invoke(this, e);
            back.Click += (sender, e) => Show(current - 1);
            next.Click += (sender, e) => MoveNext();
            finish.Click += OnFinishClick;
            cancel.Click += (sender, e) => Cancel?.Invoke(this, e);
            Loaded += (sender, e) => Show(0);
        }

        public event RoutedEventHandler Cancel;

        public event RoutedEventHandler Finish;

        public event RoutedEventHandler Help;

        public bool BackEnabled { get => back.IsEnabled; set => back.IsEnabled = value; }

        public bool BackVisible { get => back.Visibility == Visibility.Visible; set => back.Visibility = Shown(value); }

        public bool FinishButtonClosesWindow { get; set; }

        public bool FinishEnabled { get => finish.IsEnabled; set => finish.IsEnabled = value; }

        public bool FinishVisible { get => finish.Visibility == Visibility.Visible; set => finish.Visibility = Shown(value); }

        public bool HelpVisible { get => help.Visibility == Visibility.Visible; set => help.Visibility = Shown(value); }

        public bool NextEnabled { get => next.IsEnabled; set => next.IsEnabled = value; }

        public bool NextVisible { get => next.Visibility == Visibility.Visible; set => next.Visibility = Shown(value); }

        public void MoveNext()
        {
            Show(current + 1);
        }

        private static Visibility Shown(bool visible)
        {
            return visible ? Visibility.Visible : Visibility.Collapsed;
        }

        private void OnFinishClick(object sender, RoutedEventArgs e)
        {
            Finish?.Invoke(this, e);
            if (FinishButtonClosesWindow)
            {
                Window.GetWindow(this)?.Close();
            }
        }

        /// <summary>
        /// Shows the page at index, hides the others and raises the page's Selected; an index
        /// outside the pages is ignored.
        /// </summary>
        private void Show(int index)
        {
            List<WizardPage> pages = Children.OfType<WizardPage>().ToList();
            if (index < 0 || index >= pages.Count)
            {
                return;
            }
            current = index;
            foreach (WizardPage page in pages)
            {
                SetRow(page, 1);
                page.Visibility = Shown(page == pages[index]);
            }
            title.Text = pages[index].Title;
            pages[index].RaiseSelected();
        }
    }

    public class WizardPage : ContentControl
    {
        public event RoutedEventHandler Selected;

        public string Title { get; set; }

        internal void RaiseSelected()
        {
            Selected?.Invoke(this, new RoutedEventArgs());
        }
    }

    /// <summary>
    /// A button whose Label is its text.
    /// </summary>
    public class ButtonAdv : Button
    {
        public string Label { get => Content as string; set => Content = value; }
    }

    /// <summary>
    /// An ordinary slider that shows its value while it is dragged.
    /// </summary>
    public class SfRadialSlider : Slider
    {
        public SfRadialSlider()
        {
            AutoToolTipPlacement = System.Windows.Controls.Primitives.AutoToolTipPlacement.TopLeft;
        }
    }
}

namespace Syncfusion.SfSkinManager
{
    public enum VisualStyles
    {
        Default,
        Blend
    }

    public static class SfSkinManager
    {
        public static readonly DependencyProperty VisualStyleProperty =
            DependencyProperty.RegisterAttached("VisualStyle", typeof(VisualStyles), typeof(SfSkinManager), new PropertyMetadata(VisualStyles.Default));

        public static bool ApplyStylesOnApplication { get; set; }

        public static void SetVisualStyle(DependencyObject element, VisualStyles style)
        {
            element.SetValue(VisualStyleProperty, style);
        }
    }
}

namespace Syncfusion.Licensing
{
    /// <summary>
    /// Holds no key and passes no check; it is here only so that the namespace exists.
    /// </summary>
    public static class NoLicence
    {
    }
}

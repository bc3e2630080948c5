/*
 * Code-behind for a status bar control that holds no logic of its own and exposes its state as
 * dependency properties for a host to bind or set. That state covers commands for its buttons,
 * visibility switches and checked flags for some of them, a language id and a module name. Each
 * CLR property only reads or writes its dependency property. Values from code, styles or bindings
 * therefore all end up in the same store and reach the XAML side the same way.
 */
using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Privevex.Noah.ExternalComponents;

namespace Privevex.Noah.InternalComponents
{
    public partial class StatusBarControl
    {
        /// <summary>
        /// Error Event.
        /// </summary>
        public event ControlsErrorEventHandler Error;
        /// <summary>
        /// The handler which you will write when implement the Error Event.
        /// </summary>
        /// <param name="eventargs">Event Args</param>
        public void OnErrorHandler(EventArgs eventargs)
        {
        }

        /// <summary>
        /// Defaults to 0. The document's locale converters read 0, like any id not above 0, as the
        /// current UI language, and turn a positive id into a CultureInfo.
        /// </summary>
        public static readonly DependencyProperty LanguageIDProperty = DependencyProperty.Register(@"LanguageID", typeof(int), typeof(StatusBarControl), new PropertyMetadata(0));
        /// <summary>
        /// The command properties default to null, so no command exists until the host sets or
        /// binds one.
        /// </summary>
        public static readonly DependencyProperty MixedViewCommandProperty = DependencyProperty.Register(@"MixedViewCommand", typeof(ICommand), typeof(StatusBarControl), new PropertyMetadata(null));
        public static readonly DependencyProperty DetailViewCommandProperty = DependencyProperty.Register(@"DetailViewCommand", typeof(ICommand), typeof(StatusBarControl), new PropertyMetadata(null));
        public static readonly DependencyProperty HelpCommandProperty = DependencyProperty.Register(@"HelpCommand", typeof(ICommand), typeof(StatusBarControl), new PropertyMetadata(null));
        /// <summary>
        /// The visibility properties default to Visible, so help, settings and about-module stay
        /// shown unless the host sets Hidden or Collapsed.
        /// </summary>
        public static readonly DependencyProperty HelpVisibilityProperty = DependencyProperty.Register(@"HelpVisibility", typeof(Visibility), typeof(StatusBarControl), new PropertyMetadata(Visibility.Visible));
        public static readonly DependencyProperty SettingsCommandProperty = DependencyProperty.Register(@"SettingsCommand", typeof(ICommand), typeof(StatusBarControl), new PropertyMetadata(null));
        public static readonly DependencyProperty SettingsVisibilityProperty = DependencyProperty.Register(@"SettingsVisibility", typeof(Visibility), typeof(StatusBarControl), new PropertyMetadata(Visibility.Visible));
        public static readonly DependencyProperty AboutModuleCommandProperty = DependencyProperty.Register(@"AboutModuleCommand", typeof(ICommand), typeof(StatusBarControl), new PropertyMetadata(null));
        public static readonly DependencyProperty AboutModuleVisibilityProperty = DependencyProperty.Register(@"AboutModuleVisibility", typeof(Visibility), typeof(StatusBarControl), new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// The checked flags default to false. They are registered with plain PropertyMetadata
        /// rather than BindsTwoWayByDefault, so a host binding receives changes back only when it
        /// is declared with Mode=TwoWay.
        /// </summary>
        public static readonly DependencyProperty IsCheckedMixedViewProperty = DependencyProperty.Register(@"IsCheckedMixedView", typeof(bool), typeof(StatusBarControl), new PropertyMetadata(false));
        public static readonly DependencyProperty IsCheckedDetailViewProperty = DependencyProperty.Register("IsCheckedDetailView", typeof(bool), typeof(StatusBarControl), new PropertyMetadata(false));
        public static readonly DependencyProperty IsCheckedSettingsButtonProperty = DependencyProperty.Register("IsCheckedSettingsButton", typeof(bool), typeof(StatusBarControl), new PropertyMetadata(false));
        public static readonly DependencyProperty IsCheckedAboutModuleButtonProperty = DependencyProperty.Register("IsCheckedAboutModuleButton", typeof(bool), typeof(StatusBarControl), new PropertyMetadata(false));
        /// <summary>
        /// Defaults to null. When a tooltip is formatted by StatusBarTooltipMultiValueConverter, a
        /// null among its extra inputs is formatted as empty text.
        /// </summary>
        public static readonly DependencyProperty ModuleNameProperty = DependencyProperty.Register("ModuleName", typeof(string), typeof(StatusBarControl), new PropertyMetadata(null));

        /// <summary>
        /// Loads the XAML part of the control. Properties read before this point still return their
        /// registered defaults.
        /// </summary>
        public StatusBarControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This is only a CLR wrapper. Bindings and styles write LanguageIDProperty directly, so
        /// any logic placed in this setter would not run for them.
        /// </summary>
        public int LanguageID
        {
            get { return (int)GetValue(LanguageIDProperty); }
            set { SetValue(LanguageIDProperty, value); }
        }

        public ICommand MixedViewCommand
        {
            get { return (ICommand)GetValue(MixedViewCommandProperty); }
            set { SetValue(MixedViewCommandProperty, value); }
        }

        public ICommand DetailViewCommand
        {
            get { return (ICommand)GetValue(DetailViewCommandProperty); }
            set { SetValue(DetailViewCommandProperty, value); }
        }

        public ICommand HelpCommand
        {
            get { return (ICommand)GetValue(HelpCommandProperty); }
            set { SetValue(HelpCommandProperty, value); }
        }

        /// <summary>
        /// Holds any Visibility value as given, because no coercion or change callback is
        /// registered.
        /// </summary>
        public Visibility HelpVisibility
        {
            get { return (Visibility)GetValue(HelpVisibilityProperty); }
            set { SetValue(HelpVisibilityProperty, value); }
        }

        public ICommand SettingsCommand
        {
            get { return (ICommand)GetValue(SettingsCommandProperty); }
            set { SetValue(SettingsCommandProperty, value); }
        }

        public Visibility SettingsVisibility
        {
            get { return (Visibility)GetValue(SettingsVisibilityProperty); }
            set { SetValue(SettingsVisibilityProperty, value); }
        }

        public ICommand AboutModuleCommand
        {
            get { return (ICommand)GetValue(AboutModuleCommandProperty); }
            set { SetValue(AboutModuleCommandProperty, value); }
        }

        public Visibility AboutModuleVisibility
        {
            get { return (Visibility)GetValue(AboutModuleVisibilityProperty); }
            set { SetValue(AboutModuleVisibilityProperty, value); }
        }

        /// <summary>
        /// Changes only through this setter or a binding, since nothing in this class toggles the
        /// checked flags itself.
        /// </summary>
        public bool IsCheckedMixedView
        {
            get { return (bool)GetValue(IsCheckedMixedViewProperty); }
            set { SetValue(IsCheckedMixedViewProperty, value); }
        }

        public bool IsCheckedDetailView
        {
            get { return (bool)GetValue(IsCheckedDetailViewProperty); }
            set { SetValue(IsCheckedDetailViewProperty, value); }
        }

        public bool IsCheckedSettingsButton
        {
            get { return (bool)GetValue(IsCheckedSettingsButtonProperty); }
            set { SetValue(IsCheckedSettingsButtonProperty, value); }
        }

        public bool IsCheckedAboutModuleButton
        {
            get { return (bool)GetValue(IsCheckedAboutModuleButtonProperty); }
            set { SetValue(IsCheckedAboutModuleButtonProperty, value); }
        }

        /// <summary>
        /// Wrapper for ModuleNameProperty. Any string, including null or empty, is stored unchanged
        /// because no validation is registered.
        /// </summary>
        public string ModuleName
        {
            get { return (string)GetValue(ModuleNameProperty); }
            set { SetValue(ModuleNameProperty, value); }
        }
    }
}

/*
 * Shows a main window with a navigation pane of page entries and a content area whose control is
 * picked by a command string. The window is its own data context, so its view binds directly to
 * Items, CurrentPage and IsPaneOpen. The relay command toggles the pane or replaces CurrentPage
 * with a new control, and the constructor runs it with "Notifications" so a page shows at start.
 */
using Avalonia;
using Avalonia.Controls;
using System.Collections.Generic;
using System.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Collections.ObjectModel;
using TrayIcon.Util;
using TrayIcon.Views;

namespace TrayIcon.Pages;

public partial class MainWindow : Window, INotifyPropertyChanged
{
    public ObservableCollection<ListItemTemplate> Items { get; }

    /// <summary>
    /// Backing field for a property that raises this class's own PropertyChanged event rather than
    /// being an Avalonia property.
    /// </summary>
    private object? _currentPage;
    public object? CurrentPage
    {
        get => _currentPage;
        set { _currentPage = value; OnPropertyChanged(nameof(CurrentPage)); }
    }

    /// <summary>
    /// Every entry points at AboutWindow; only the icon key and label differ.
    /// </summary>
    private readonly List<ListItemTemplate> _templates = new()
    {
        new ListItemTemplate(typeof(AboutWindow),"HomeRegular","Home"),
        new ListItemTemplate(typeof(AboutWindow),"CursorHoverRegular","Buttons"),
        new ListItemTemplate(typeof(AboutWindow),"TextNumberFormatRegular","Text"),
        new ListItemTemplate(typeof(AboutWindow),"CalendarCheckmarkRegular","Value Selection"),
        new ListItemTemplate(typeof(AboutWindow),"ImageRegular","Images"),
        new ListItemTemplate(typeof(AboutWindow),"GridRegular","Grids"),
        new ListItemTemplate(typeof(AboutWindow),"TapDoubleRegular","Drang And Drop"),
        new ListItemTemplate(typeof(AboutWindow),"LockRegular","Login Form"),
        new ListItemTemplate(typeof(AboutWindow),"PollRegular","Charts"),
    };

    public MainWindow()
    {
        InitializeComponent();
        // Items copies the templates in their listed order.
        Items = new ObservableCollection<ListItemTemplate>(_templates);
        DataContext = this;

        cmdCommandControl("Notifications");
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    protected virtual void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Styled property, so Avalonia itself notifies bindings and styles when it changes.
    /// </summary>
    public bool IsPaneOpen
    {
        get => GetValue(IsPaneOpenProperty);
        set => SetValue(IsPaneOpenProperty, value);
    }

    public static readonly StyledProperty<bool> IsPaneOpenProperty =
        AvaloniaProperty.Register<MainWindow, bool>(nameof(IsPaneOpen));

    /// <summary>
    /// Actions match exactly and case-sensitively, and an unknown string changes nothing. Each page
    /// action builds a new control, so state from an earlier visit is lost.
    /// </summary>
    [RelayCommand]
    private void cmdCommandControl(string pAction)
    {
        if (pAction == "OpenClose")
        {
            IsPaneOpen = !IsPaneOpen;

        }
        if (pAction == "Notifications")
        {
            CurrentPage = new UCNotifications();
        }

        if (pAction == "About")
        {
            CurrentPage = new UCWelcome();
        }

        if (pAction == "Login")
        {
            CurrentPage = new UCLogin();
        }
    }
}

/*
 * Avalonia user control that acts as its own data context and fills an observable collection of
 * notifications, which the view binds to, from a remote API. The constructor builds the
 * collection, sets the DataContext and starts an asynchronous load that is not awaited, so items
 * appear only once the request finishes. Other methods write to and read from a local
 * Notifications table, handle list and button events, and send an OS notification.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using TrayIcon.Pages;
using TrayIcon.Util;


namespace TrayIcon.Views;

public partial class UCNotifications : UserControl, INotifyPropertyChanged
{

    private object _currentPage;
    public event PropertyChangedEventHandler PropertyChanged;
    public object CurrentPage
    {
        get => _currentPage;
        // The setter raises PropertyChanged on every assignment, even when the value is unchanged.
        set { _currentPage = value; OnPropertyChanged(nameof(CurrentPage)); }
    }
    protected virtual void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Styled property backing IsPaneOpen, so XAML can bind or style it.
    /// </summary>
    public static readonly StyledProperty<bool> IsPaneOpenProperty =
    AvaloniaProperty.Register<MainWindow, bool>(nameof(IsPaneOpen));

    public bool IsPaneOpen
    {
        get => GetValue(IsPaneOpenProperty);
        set => SetValue(IsPaneOpenProperty, value);
    }
    public ObservableCollection<NotificationItem> lstNotifications { get; set; } = new();


    public UCNotifications()
    {
        InitializeComponent();

        // The collection is replaced before DataContext is set, so bindings attach to this
        // instance.
        lstNotifications = new ObservableCollection<NotificationItem>();
        DataContext = this;
        // Runs without being awaited, so the constructor returns before any data arrives.
        GetNotifications();
    }

    private void SaveDBNotifications()
    {
        var fields = new Dictionary<string, object>
        {
            { "Name", "teste"}
        };

        Database.SaveDB("Notifications", fields);
    }

    private void GetDBNotifications()
    {
        DataTable dt = Database.SQLite_Datatable($"select * from Notifications");

        foreach (DataRow ldr in dt.Rows)
        {
            Console.WriteLine(ldr["Name"].ToString());
        }
        Console.WriteLine(dt.Rows.Count);

    }

    private async void GetNotifications()
    {

        Constants objConstants = new Constants();

        var fields = new Dictionary<string, object>
        {
            { "Email", "jane.doe@mail.example"}
        };

        try
        {
            // Posts the fields to Notification/List at the API base URL from Constants; the
            // response's Result carries the notification array.
            var jsonData = await Shared.Request<ResponseAPI>("Notification/List", RestSharp.Method.Post, fields, objConstants.APIURLSOPHIA);

            // If the response or its Result is null, the text "[]" is parsed, giving an empty
            // list.
            List<NotificationItem> result = Newtonsoft.Json.JsonConvert.DeserializeObject<List<NotificationItem>>(jsonData?.Result?.ToString() ?? "[]");

            // Clearing first keeps repeated loads from adding duplicates.
            lstNotifications.Clear();
            foreach (var item in result ?? new List<NotificationItem>())
            {
                Console.WriteLine(item.Title + " - " + item.Description);
                lstNotifications.Add(item);
            }

            Console.WriteLine($"Total notifications: {lstNotifications.Count}");
        }
        catch (Exception ex)
        {
            // Request or parse failures are only logged, and they occur before Clear, so the list
            // keeps its earlier items.
            Console.WriteLine("Failed to load notifications: " + ex.Message);
        }
    }
    

    private void lstNotifications_SelectionChanged(object sender, Avalonia.Controls.SelectionChangedEventArgs e)
    {
        if (sender is ListBox listBox)
        {
            // Selection is cleared right away, so no item stays highlighted.
            listBox.SelectedItem = null;

        }
    }
    private void MarkAsRead_Click(object sender, RoutedEventArgs e)
    {
        if (sender is Button button)
        {
            // The button's DataContext is the NotificationItem of the row it sits in.
            var item = button.DataContext as NotificationItem;
            if (item != null)
            {
                Console.WriteLine("Marked as read: " + item.Title);
            }
        }
    }
    private void NotificationIcon_Click(object sender, RoutedEventArgs e)
    {
        Console.WriteLine("Notification icon clicked!");
        OSNotification.Send("Minha Notificacao", DateTime.Now.ToString());
    }
}

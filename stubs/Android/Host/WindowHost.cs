// Stands in for the platform side of a MAUI window on Android: every page that joins the window
// (its page, pushed pages, tab children, modal pages) is marked platform-enabled, as a page is
// once its platform view exists (MAUI holds a page's dialogs until then), and the window's
// dialogs are presented by DialogCenter.
using System.Reflection;
using Microsoft.Maui.Controls;

namespace Android.App;

internal static class WindowHost
{
    const BindingFlags Instance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    static readonly MethodInfo s_setPlatformEnabled =
        typeof(VisualElement).GetProperty(nameof(VisualElement.IsPlatformEnabled))!.GetSetMethod(true)
        ?? throw new MissingMethodException(nameof(VisualElement), "set_IsPlatformEnabled");

    static readonly PropertyInfo s_alertManager = typeof(Window).GetProperty("AlertManager", Instance)
        ?? throw new MissingMemberException(nameof(Window), "AlertManager");

    static readonly Type s_alertManagerType =
        typeof(Window).Assembly.GetType("Microsoft.Maui.Controls.Platform.AlertManager", throwOnError: true)!;

    static readonly FieldInfo s_subscription = s_alertManagerType.GetField("_subscription", Instance)
        ?? throw new MissingFieldException(s_alertManagerType.FullName, "_subscription");

    public static void Attach(Window window)
    {
        // MAUI drops the window's subscription whenever its page changes (Window.OnPageChanged:
        // Unsubscribe, then the new page joins and appears), so it is put back each time a page
        // joins: DescendantAdded comes after the drop and before the new page's Appearing.
        window.DescendantAdded += (_, e) => Join(window, e.Element);
        window.ModalPushing += (_, e) => Join(window, e.Modal);
        window.ModalPushed += (_, e) => Join(window, e.Modal);
        window.PropertyChanged += (_, e) =>
        {
            if (e.PropertyName == nameof(Window.Page))
                Join(window, window.Page);
        };
        if (window.Parent is Microsoft.Maui.Controls.Application app)
            app.PageAppearing += (_, page) =>
            {
                if (page.Window == window)
                    Join(window, page);
            };

        Join(window, window);
    }

    static void Join(Window window, Element? element)
    {
        EnsureDialogs(window);
        EnableTree(element);
    }

    /// <summary>Puts the dialog presenter into the window's AlertManager when it has none.</summary>
    static void EnsureDialogs(Window window)
    {
        var alertManager = s_alertManager.GetValue(window);
        if (alertManager == null || alertManager.GetType() != s_alertManagerType)
            return;
        if (s_subscription.GetValue(alertManager) == null)
            s_subscription.SetValue(alertManager, DispatchProxy.Create(s_subscription.FieldType, typeof(DialogSubscriptionProxy)));
    }

    static void EnableTree(Element? element)
    {
        if (element == null)
            return;
        if (element is Page page && !page.IsPlatformEnabled)
            s_setPlatformEnabled.Invoke(page, new object[] { true });
        foreach (var child in ((IElementController)element).LogicalChildren.ToList())
            EnableTree(child);
    }
}

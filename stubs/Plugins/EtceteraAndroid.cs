// Stand-in for the Etcetera Android plug-in (EtceteraAndroid, EtceteraAndroidManager): its dialogs, web view and mail composer become state the host shows and answers.
using System;
using System.Text;

public static class EtceteraAndroid
{
	public class Alert { public string title, message; public string[] buttons; }
	public class Mail { public string to, subject, body, attachment; public bool isHTML; }

	// what is shown now (null: nothing); progressDialog and webView hold {title, message} and {title, url}
	public static Alert alert;
	public static string[] progressDialog, webView;
	public static Mail mail;

	public static void showAlert(string title, string message, string positiveButton) { alert = new Alert { title = title, message = message, buttons = new[] { positiveButton } }; }
	public static void showAlert(string title, string message, string positiveButton, string negativeButton) { alert = new Alert { title = title, message = message, buttons = new[] { positiveButton, negativeButton } }; }
	public static void showProgressDialog(string title, string message) { progressDialog = new[] { title, message }; }
	public static void hideProgressDialog() { progressDialog = null; }
	public static void showWebView(string title, string url) { webView = new[] { title, url }; }
	public static void showEmailComposer(string toAddress, string subject, string text, bool isHTML) { showEmailComposer(toAddress, subject, text, isHTML, null); }
	public static void showEmailComposer(string toAddress, string subject, string text, bool isHTML, string attachmentFilePath)
	{
		mail = new Mail { to = toAddress, subject = subject, body = text, isHTML = isHTML, attachment = attachmentFilePath };
	}

	// The user taps a button of the open alert: it closes, then the event carries the button's title.
	public static bool Engine_ClickAlertButton(string buttonTitle)
	{
		if (alert == null || Array.IndexOf(alert.buttons, buttonTitle) < 0) return false;
		alert = null;
		EtceteraAndroidManager.Engine_RaiseButtonClicked(buttonTitle);
		return true;
	}

	// The back key closes the open alert without a choice.
	public static bool Engine_CancelAlert()
	{
		if (alert == null) return false;
		alert = null;
		EtceteraAndroidManager.Engine_RaiseCancelled();
		return true;
	}

	public static void Engine_CloseWebView() { webView = null; }

	public static void Engine_Reset()
	{
		alert = null; progressDialog = webView = null; mail = null;
		EtceteraAndroidManager.Engine_Clear();
	}

	public static string Engine_Describe()
	{
		var s = new StringBuilder();
		if (alert != null) s.AppendLine("[alert] " + alert.title + " | " + alert.message + " | buttons: " + string.Join(", ", alert.buttons));
		if (progressDialog != null) s.AppendLine("[progress] " + progressDialog[0] + " | " + progressDialog[1]);
		if (webView != null) s.AppendLine("[webview] " + webView[0] + " " + webView[1]);
		if (mail != null) s.AppendLine("[mail] to=" + mail.to + " subject=" + mail.subject + " html=" + mail.isHTML + " attachment=" + mail.attachment + " body=" + mail.body.Replace("\n", " "));
		return s.ToString();
	}
}

public static class EtceteraAndroidManager
{
	public static event Action<string> alertButtonClickedEvent;
	public static event Action alertCancelledEvent;

	internal static void Engine_RaiseButtonClicked(string title) { if (alertButtonClickedEvent != null) alertButtonClickedEvent(title); }
	internal static void Engine_RaiseCancelled() { if (alertCancelledEvent != null) alertCancelledEvent(); }
	internal static void Engine_Clear() { alertButtonClickedEvent = null; alertCancelledEvent = null; }
}

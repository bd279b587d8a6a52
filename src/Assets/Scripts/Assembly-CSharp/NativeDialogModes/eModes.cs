/*
 * Explicit values make the share-dialog mode 1 and the webview mode 0, whatever order the members
 * are declared in.
 */
namespace NativeDialogModes
{
	public enum eModes
	{
		/// <summary>
		/// Set to 1 explicitly; the member declared below it is 0, so the default eModes value is
		/// WEBVIEW_DIALOG_MODE.
		/// </summary>
		FAST_APP_SWITCH_SHARE_DIALOG = 1,
		WEBVIEW_DIALOG_MODE = 0
	}
}

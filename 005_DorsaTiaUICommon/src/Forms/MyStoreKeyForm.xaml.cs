/*
 * Collects a license key and an email, checking both as the user types and again when OK is
 * pressed. Text changes enable OK and update a status line. Focus handlers show and hide
 * placeholder text. LicenseKey and Email are set only after both checks pass on OK, so a caller
 * reading them after the window closes gets null if the user cancelled or closed it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DorsaTia.Logic.Engine;
using DorsaTia.UI.Common.CustomControls;
using DorsaTia.UI.Common.Dialogs;

namespace DorsaTia.UI.Common.Forms
{
    public partial class MyStoreKeyForm : DorsaTiaWindow
    {
	#region Member

	/// <summary>
	/// Activated fires each time the window regains focus, so this flag keeps the position shift to
	/// the first activation only.
	/// </summary>
	private bool _isInit;

	#endregion

	#region ctor

	public MyStoreKeyForm()
	{
		InitializeComponent();
	}

	#endregion

	#region Properties

	public string LicenseKey { get; private set; }

	private void SetLicenseKey(string value)
	{
		LicenseKey = value;
	}

	public string Email { get; private set; }

	private void SetEmail(string value)
	{
		Email = value;
	}

	#endregion

	#region Overrides

	protected override void OnInitialized(EventArgs e)
	{
		base.OnInitialized(e);

		MouseLeftButtonDown += MyStoreKeyForm_OnMouseLeftButtonDown;

		lblStatus.Text = Constants.Closing.WaitingForKey;

		btnCancel.Focus();
	}

	protected override void OnActivated(EventArgs e)
	{
		base.OnActivated(e);

		if (_isInit)
			return;

		// Shifts the window 100 right and 100 up from its first placement, e.g. Left 300, Top 200
		// becomes Left 400, Top 100.
		Left = Left + 100;
		Top = Top - 100;

		_isInit = true;
	}

	#endregion

	#region Methods

	private bool IsKeyValid(string value)
	{
		// The key must be exactly as long as the placeholder text yet not equal to it, so leaving
		// the placeholder text in the field fails.
		return !string.IsNullOrWhiteSpace(value) && value.Length == placeholderKey.Text.Length && value != placeholderKey.Text;
	}

	private static bool IsEmailValid(string value)
	{
		return ClipboardManagerBase.IsValidEmailAddress(value);
	}

	#endregion

	#region Events

	private void lblClose_MouseDown(object sender, RoutedEventArgs e)
	{
		Close();
	}

	private void btnOK_OnClick(object sender, RoutedEventArgs e)
	{
		// Trimming here lets surrounding spaces pass the length check, while TextChanged checks
		// the untrimmed text.
		var key   = tbKey.Text.Trim();
		var email = tbEmail.Text.Trim();
		if (!IsKeyValid(key))
		{
			DorsaTiaDialog.ShowDialog(Constants.Common.AppTitle, Constants.Closing.InvalidKey);
			tbKey.Focus();
			return;
		}

		if (!IsEmailValid(email))
		{
			DorsaTiaDialog.ShowDialog(Constants.Common.AppTitle, Constants.Closing.InvalidEmail);
			tbEmail.Focus();
			return;
		}

		// Reached only after both checks pass.
		SetLicenseKey(key);
		SetEmail(email);

		Close();
	}

	private void btnCancel_OnClick(object sender, RoutedEventArgs e)
	{
		Close();
	}

	private void TbKey_OnGotFocus(object sender, RoutedEventArgs e)
	{
		placeholderKey.Visibility = Visibility.Hidden;
	}

	private void TbKey_OnLostFocus(object sender, RoutedEventArgs e)
	{
		// The placeholder comes back only when the field is left blank.
		if (string.IsNullOrWhiteSpace(tbKey.Text))
			placeholderKey.Visibility = Visibility.Visible;
	}

	private void TbEmail_OnGotFocus(object sender, RoutedEventArgs e)
	{
		placeholderEmail.Visibility = Visibility.Hidden;
	}

	private void TbEmail_OnLostFocus(object sender, RoutedEventArgs e)
	{
		if (string.IsNullOrWhiteSpace(tbEmail.Text))
			placeholderEmail.Visibility = Visibility.Visible;
	}

	private void TextBox_OnTextChanged(object sender, TextChangedEventArgs e)
	{
		var isKeyValid   = IsKeyValid(tbKey.Text);
		var isEmailValid = IsEmailValid(tbEmail.Text);

		btnOK.IsEnabled = isKeyValid && isEmailValid;

		// Shows the waiting text while either field is blank, and otherwise valid or invalid based
		// on both checks.
		lblStatus.Text = string.IsNullOrWhiteSpace(tbKey.Text)
					     || string.IsNullOrWhiteSpace(tbEmail.Text)
			                   ? Constants.Closing.WaitingForKey
			                   : isKeyValid && isEmailValid
				                     ? Constants.Closing.KeyIsValid
				                     : Constants.Closing.KeyIsInvalid;

	}

	private void MyStoreKeyForm_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
	{
		// Any left-button press on the window surface drags the window.
		DragMove();
	}

	#endregion
    }
}

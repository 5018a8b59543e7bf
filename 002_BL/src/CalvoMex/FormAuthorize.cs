/*
 * Dialog that runs PIN-based OAuth authorization inside an embedded browser. When it is shown, it
 * shows the caller's AccountName and starts a PinAuthorizer, which loads the authorization page
 * and then polls the page HTML for a seven-digit PIN. The OK and Cancel buttons set DialogResult,
 * which ends that wait. On success the public token fields hold the credentials for the caller to
 * read after the dialog closes.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using LinqToTwitter;
using MediaServerConstants;

namespace CalvoMex {
    [SuppressMessage ( "Microsoft.Design", "CA1010:CollectionsShouldImplementGenericInterface" ), ComVisible ( false )]
    public partial class FormAuthorize : Form {
        private readonly string _twitterConsumerKey;
        private readonly string _twitterConsumerSecret;

        public string TwitterOAuthToken;
        public string TwitterOAuthAccess;
        public string AccountName;

        public FormAuthorize ( string twitterConsumerKey, string twitterConsumerSecret ) {
            InitializeComponent ( );
            _twitterConsumerKey = twitterConsumerKey;
            _twitterConsumerSecret = twitterConsumerSecret;
        }

        private void TextBoxPinTextChanged ( object sender, EventArgs e ) {
            // The pattern is unanchored, so any text that contains seven digits in a row enables
            // OK: "1234567" and "12345678" both match.
            buttonOK.Enabled = new Regex ( "[0-9]{7}" ).IsMatch ( textBoxPIN.Text );
        }

        private void ButtonOkClick ( object sender, EventArgs e ) {
            DialogResult = DialogResult.OK;
        }

        private void ButtonCancelClick ( object sender, EventArgs e ) {
            if ( !string.IsNullOrWhiteSpace ( textBoxPIN.Text ) ) {
                // buttonCancel's DialogResult is Cancel, so without resetting it to None the form
                // would close even after the user declines.
                if ( MessageBox.Show ( "Twitter might have generated new authorization-tokens \nin which case the Accountname will be invalid." + "\nAre you sure you want to leave without saving?", Constants.ApplicationName, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning ) == DialogResult.Cancel ) {
                    DialogResult = DialogResult.None;
                    return;
                }
            }
            DialogResult = DialogResult.Cancel;
        }

        #region Authorization loop

        private void WebBrowserDocumentCompleted ( object sender, WebBrowserDocumentCompletedEventArgs e ) {}

        [SuppressMessage ( "Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes" )]
        private void FormAuthorize_Shown ( object sender, EventArgs e ) {
            // The caller sets AccountName before showing the dialog; assigning Text fires
            // TextChanged, which writes it back.
            textBoxAccountName.Text = AccountName;
            StartAuthorization ( );
        }

        private void TextBoxAccountNameTextChanged ( object sender, EventArgs e ) {
            AccountName = textBoxAccountName.Text;
        }

        [SuppressMessage ( "Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes" )]
        private void StartAuthorization ( ) {
            // Authorize runs synchronously on the UI thread, calling GoToTwitterAuthorization and
            // then GetPin.
            var auth = new PinAuthorizer {
                Credentials = new InMemoryCredentials {
                    ConsumerKey = _twitterConsumerKey,
                    ConsumerSecret = _twitterConsumerSecret
                },
                UseCompression = true,
                GoToTwitterAuthorization =
                    pageLink =>
                    webBrowser1.Navigate ( pageLink ),
                GetPin = ( ) => {
                    // Group 1 is the digits inside a code element: "<code>1234567</code>" yields
                    // "1234567".
                    var r = new Regex ( ".*\\<code\\>([0-9]{7})\\<\\/code\\>.*", RegexOptions.IgnoreCase );
                    textBoxPIN.Enabled = true;
                    webBrowser1.Focus ( );
                    // This runs on the UI thread inside Authorize. DoEvents keeps the browser
                    // loading and the buttons responsive. Any button that sets DialogResult to
                    // something other than None ends the wait. OK submits the typed PIN; otherwise
                    // the exception below is caught in StartAuthorization.
                    while ( DialogResult == DialogResult.None ) {
                        if ( !string.IsNullOrWhiteSpace ( webBrowser1.DocumentText ) ) {
                            var match = r.Match ( webBrowser1.DocumentText );
                            if ( match.Success ) {
                                // Setting the text fires TextBoxPinTextChanged, which enables OK.
                                // DialogResult is still None, so the form stays open after
                                // authorization.
                                textBoxPIN.Text = match.Groups[1].Value;
                                return match.Groups[1].Value;
                            }
                        }
                        Application.DoEvents ( );
                    }
                    if ( DialogResult == DialogResult.OK ) {
                        return textBoxPIN.Text;
                    }
                    // Reached by Cancel or by closing the form; StartAuthorization catches it and
                    // returns with the token fields unset.
                    throw new OperationCanceledException ( );
                }
            };
            try {
                auth.Authorize ( );
            }
            catch ( OperationCanceledException ) {
                return;
            }
            catch ( Exception ex ) {
                // Any other failure is shown to the user, and the token fields are not assigned.
                MessageBox.Show ( ex.Message, Constants.ApplicationName , MessageBoxButtons.OK , MessageBoxIcon.Stop );
                return;
            }
            // Reached only when Authorize completed, so the credentials now hold the authorized
            // tokens.
            TwitterOAuthToken = auth.Credentials.OAuthToken;
            TwitterOAuthAccess = auth.Credentials.AccessToken;
        }

        #endregion
    }
}

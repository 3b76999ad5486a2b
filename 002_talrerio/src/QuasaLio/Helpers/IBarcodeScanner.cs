/*
 * Opens the native scanner and reports each scanned string through OnScanSuccess; the three page
 * arguments are optional.
 */
using talrerio.im;
using System;

namespace QuasaLio.Helpers
{
    public interface IBarcodeScanner
    {
        void openNativeScanner(EventHandler<string> OnScanSuccess,
            OptionSearchPage optionSearchPage = null,
            ItemSearchPage itemSearchPage = null,
            ReceiveSearchPage receiveSearchPage = null);
    }
}

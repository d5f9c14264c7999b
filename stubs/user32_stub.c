/* Stand-in for Windows' user32.dll, not the real library: under Mono on Linux there is no
 * user32, so PriroTra's AnimateWindow import would throw EntryPointNotFoundException on every
 * popup. This exports AnimateWindow, which only reports success (no animation); the popup is
 * then shown or closed by WinForms as usual. .ci/run builds it as stubs/libuser32.so and puts
 * stubs/ on LD_LIBRARY_PATH, where Mono finds it for "user32.dll". */
int AnimateWindow(void *hWnd, int dwTime, int dwFlags)
{
    (void)hWnd; (void)dwTime; (void)dwFlags;
    return 1;
}

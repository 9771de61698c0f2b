/* Stand-in for Windows' User32.dll: there is no window here, so GetActiveWindow returns none. */
void *GetActiveWindow(void) { return 0; }

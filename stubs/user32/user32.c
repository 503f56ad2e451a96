/*
 * Stand-in for the Windows host API user32: the entry points that the code calls and that Mono
 * does not emulate on Linux (Mono answers SendMessage itself, so it is not here).
 * Built with gcc by user32.targets into libuser32stub.so, which only the <dllentry> lines in
 * AuxControls.dll.config and Inspective.exe.config reach (a libuser32.so would catch every user32
 * import, SendMessage too).
 * There are no native windows to ask, so each function does what the callers handle as "nothing
 * found / not moved": the mouse wheel stays with the focused control, text boxes keep scroll
 * position 0, and the scroll bar stays as the toolkit shows it.
 */

typedef struct { int x, y; } POINT;

/* No native window is known at a point: NULL, so the wheel message is not forwarded. */
void *WindowFromPoint(POINT pt)
{
	return 0;
}

/* Scroll position of a bar of the window: always the top. */
int GetScrollPos(void *hWnd, int nBar)
{
	return 0;
}

/* Returns the previous position (0); the toolkit's scroll bar is not moved. */
int SetScrollPos(void *hWnd, int nBar, int nPos, int bRedraw)
{
	return 0;
}

/* FALSE: the scroll bar is left as it is. */
int ShowScrollBar(void *hWnd, int wBar, int bShow)
{
	return 0;
}

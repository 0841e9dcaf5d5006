/*
 * A plain stand-in for Windows' User32, which these machines lack: only the four functions
 * that src/Util.cs calls. Each window has a system menu laid out as on Windows, the Close item
 * last, and the greyed state of its items; each change of state is written as one line on
 * standard error, so a run shows what Windows would show on screen.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>

#define MF_GRAYED 0x1

/* Command ids from top to bottom: Restore, Move, Size, Minimize, Maximize, a separator, Close. */
static const int ids[] = { 0xF120, 0xF010, 0xF000, 0xF020, 0xF030, 0, 0xF060 };
#define COUNT ((int)(sizeof ids / sizeof ids[0]))

/* One window's system menu: a bit for each position, set while that item is greyed. */
struct menu
{
	intptr_t window;
	unsigned greyed;
	struct menu *next;
};

static struct menu *menus;

struct menu *GetSystemMenu(intptr_t window, int revert)
{
	struct menu *m = menus;
	while (m && m->window != window)
		m = m->next;
	if (!m)
	{
		m = calloc(1, sizeof *m);
		m->window = window;
		m->next = menus;
		menus = m;
	}
	return m;
}

int GetMenuItemCount(struct menu *m)
{
	return m ? COUNT : -1;
}

intptr_t GetMenuItemID(struct menu *m, int pos)
{
	return m && pos >= 0 && pos < COUNT ? ids[pos] : -1;
}

/* Sets the item with this command id greyed or enabled; gives its state before, or -1. */
int EnableMenuItem(struct menu *m, intptr_t id, int flags)
{
	for (int pos = 0; m && pos < COUNT; pos++)
	{
		if (ids[pos] != id)
			continue;
		int before = (m->greyed >> pos) & 1, after = flags & MF_GRAYED;
		m->greyed = (m->greyed & ~(1u << pos)) | (unsigned)after << pos;
		if (after != before)
			fprintf(stderr, "User32: window 0x%lx, item 0x%lx %s\n", (long)m->window, (long)id, after ? "greyed" : "enabled");
		return before;
	}
	return -1;
}

/* Stand-in for the publisher's xpromo_unity native library (cross-promotion SDK): UI handles and their states; shows nothing, contacts nothing. */
#include <string.h>

#define EXPORT __attribute__((visibility("default")))
#define MAX_UI 64

enum { MINIMIZED = 0, INDETERMINATE = 50, MAXIMIZED = 100 };

typedef struct
{
	int used, state, pressed;
} UI;

static UI uis[MAX_UI + 1];
static int initialized, suspended;

static UI* find(int handle)
{
	return handle > 0 && handle <= MAX_UI && uis[handle].used ? &uis[handle] : 0;
}

static int create(int state)
{
	int i;
	if (!initialized)
		return 0;
	for (i = 1; i <= MAX_UI; i++)
	{
		if (!uis[i].used)
		{
			memset(&uis[i], 0, sizeof(UI));
			uis[i].used = 1;
			uis[i].state = state;
			return i;
		}
	}
	return 0;
}

EXPORT int xpromoInitialize(const char* id, const char* xpromoArchive, const char* upsellArchive)
{
	if (!id || !*id)
		return 0;
	initialized = 1;
	suspended = 0;
	return 1;
}

EXPORT void xpromoShutdown(void)
{
	memset(uis, 0, sizeof(uis));
	initialized = 0;
}

EXPORT void xpromoSuspend(void) { suspended = 1; }
EXPORT void xpromoResume(void) { suspended = 0; }

/* Reports go to the publisher's servers: this stand-in has none. */
EXPORT void xpromoReport(const char* text) {}

/* A landing page opens maximized. */
EXPORT int xpromoCreateLandingPageUI(void) { return create(MAXIMIZED); }

/* Nothing is drawn and the pointer's moves change nothing but a press and release. */
EXPORT void xpromoRenderUI(int handle) {}
EXPORT void xpromoOnPointerMoved(int handle, int x, int y) {}

EXPORT int xpromoGetUIState(int handle)
{
	UI* ui = find(handle);
	return ui ? ui->state : MINIMIZED;
}

EXPORT int xpromoSetUIState(int handle, int state)
{
	UI* ui = find(handle);
	if (!ui || (state != MINIMIZED && state != INDETERMINATE && state != MAXIMIZED))
		return 0;
	ui->state = state;
	ui->pressed = 0;
	return 1;
}

EXPORT int xpromoDestroyUI(int handle)
{
	UI* ui = find(handle);
	if (!ui)
		return 0;
	memset(ui, 0, sizeof(UI));
	return 1;
}

/* A tap (press then release) on a maximized screen closes it: the screen goes back to minimized. */
EXPORT void xpromoOnPointerPressed(int handle, int x, int y)
{
	UI* ui = find(handle);
	if (ui && !suspended && ui->state == MAXIMIZED)
		ui->pressed = 1;
}

EXPORT void xpromoOnPointerReleased(int handle, int x, int y)
{
	UI* ui = find(handle);
	if (ui && !suspended && ui->state == MAXIMIZED && ui->pressed)
		ui->state = MINIMIZED;
	if (ui)
		ui->pressed = 0;
}

/* Stand-in for the publisher's xpromo_unity native library (cross-promotion SDK): UI handles and their states; shows nothing, contacts nothing. */
#include <string.h>

#define EXPORT __attribute__((visibility("default")))
#define MAX_UI 64

enum { MINIMIZED = 0, INDETERMINATE = 50, MAXIMIZED = 100 };
enum { MORE_GAMES = 1, LANDING_PAGE, UPSELL_SCREEN };
enum { KEY_ANDROID_BACK = 4, KEY_ESCAPE = 27 };

typedef struct
{
	int used, kind, state, pressed, renders, x, y;
	char path[256];
} UI;

static UI uis[MAX_UI + 1];
static int initialized, suspended, allowNPOT, reports;
static char clientID[256];

static UI* find(int handle)
{
	return handle > 0 && handle <= MAX_UI && uis[handle].used ? &uis[handle] : 0;
}

static int create(int kind, int state, const char* path)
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
			uis[i].kind = kind;
			uis[i].state = state;
			strncpy(uis[i].path, path ? path : "", sizeof(uis[i].path) - 1);
			return i;
		}
	}
	return 0;
}

EXPORT int xpromoInitialize(const char* id, const char* xpromoArchive, const char* upsellArchive)
{
	if (!id || !*id)
		return 0;
	strncpy(clientID, id, sizeof(clientID) - 1);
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

EXPORT void xpromoReport(const char* text)
{
	if (initialized && text)
		reports++;
}

/* These open the SDK's own screens, which this stand-in does not have. */
EXPORT void xpromoTellAFriend(void) {}
EXPORT void xpromoSignUp(void) {}

/* The more-games button starts minimized; landing pages and upsell screens open maximized. */
EXPORT int xpromoCreateMoreGamesUI(void) { return create(MORE_GAMES, MINIMIZED, 0); }
EXPORT int xpromoCreateLandingPageUI(void) { return create(LANDING_PAGE, MAXIMIZED, 0); }

EXPORT int xpromoCreateUpsellScreenUI(const char* path)
{
	return path && *path ? create(UPSELL_SCREEN, MAXIMIZED, path) : 0;
}

EXPORT void xpromoRenderUI(int handle)
{
	UI* ui = find(handle);
	if (ui && !suspended)
		ui->renders++;
}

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

EXPORT void xpromoOnPointerMoved(int handle, int x, int y)
{
	UI* ui = find(handle);
	if (ui)
	{
		ui->x = x;
		ui->y = y;
	}
}

/* A maximized screen takes the keys; back/escape closes it. */
EXPORT int xpromoOnKeyPressed(int handle, int keyCode)
{
	UI* ui = find(handle);
	return ui && !suspended && ui->state == MAXIMIZED;
}

EXPORT int xpromoOnKeyReleased(int handle, int keyCode)
{
	UI* ui = find(handle);
	if (!ui || suspended || ui->state != MAXIMIZED)
		return 0;
	if (keyCode == KEY_ANDROID_BACK || keyCode == KEY_ESCAPE)
		ui->state = MINIMIZED;
	return 1;
}

/* No image is ever created by this stand-in, so there is no pixel data to hand over. */
EXPORT void xpromoFillTextureData(void* data) {}

EXPORT void xpromoAllowNPOT(int allow) { allowNPOT = allow; }

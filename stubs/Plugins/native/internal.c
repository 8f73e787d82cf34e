/* Stand-in for the iOS plugin's __Internal functions that the game calls (IAPConnection.cs):
   GetFacebookURL and GetFacebookSourceApp answer the settings FB_LAUNCH_URL and FB_SOURCE_APP, or NULL.
   Built by gcc into lib__Internal.so beside the assemblies (see Plugins.csproj). The returned string is a
   malloc'ed copy: the .NET marshaller frees returned strings with free(). */
#include <stdlib.h>
#include <string.h>

static char *copy_setting(const char *name)
{
	const char *value = getenv(name);
	return value ? strdup(value) : NULL;
}

char *GetFacebookURL(void) { return copy_setting("FB_LAUNCH_URL"); }

char *GetFacebookSourceApp(void) { return copy_setting("FB_SOURCE_APP"); }

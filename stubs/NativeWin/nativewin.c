/* Stand-in for the two Windows calls the add-in makes (user32 FindWindow, ole32 CoRegisterMessageFilter),
   loaded by Mono in their place through the <dllmap> entries of the add-in's .dll.config. */
#include <stdlib.h>
#include <string.h>

/* Word's main window has the class "OpusApp"; the Word stand-in publishes its main window's handle
   in WORDHOST_MAIN_WINDOW. Any other class, or no Word running, finds nothing. */
void *FindWindow(const char *lpClassName, const char *lpWindowName)
{
    const char *handle = getenv("WORDHOST_MAIN_WINDOW");
    if (handle == NULL || lpClassName == NULL || strcmp(lpClassName, "OpusApp") != 0)
    {
        return NULL;
    }

    return (void *)(size_t)strtoull(handle, NULL, 0);
}

/* There is no COM message loop to filter: the registration succeeds and no previous filter is returned. */
int CoRegisterMessageFilter(void *lpMessageFilter, void **lplpMessageFilter)
{
    if (lplpMessageFilter != NULL)
    {
        *lplpMessageFilter = NULL;
    }

    return 0;
}

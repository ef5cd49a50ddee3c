/* Stands in for Windows Installer's msi.dll: MsiQueryProductState alone. A product code listed in
   the environment variable MSI_INSTALLED_PRODUCTS (separated by any other characters) answers
   INSTALLSTATE_DEFAULT; any other answers INSTALLSTATE_UNKNOWN. Codes compare without case, as
   GUIDs do. */
#include <stdlib.h>
#include <string.h>
#include <strings.h>

#define INSTALLSTATE_UNKNOWN (-1)
#define INSTALLSTATE_DEFAULT 5

int MsiQueryProductState(const char *product)
{
    const char *installed = getenv("MSI_INSTALLED_PRODUCTS");
    size_t length = product == NULL ? 0 : strlen(product);
    if (installed == NULL || length == 0)
        return INSTALLSTATE_UNKNOWN;
    for (; *installed != '\0'; installed++)
        if (strncasecmp(installed, product, length) == 0)
            return INSTALLSTATE_DEFAULT;
    return INSTALLSTATE_UNKNOWN;
}

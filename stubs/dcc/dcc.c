/* Stand-in for the IDE's native compiler library (dcc64250.dll): the three entry points that
   AuditsCLI calls. It keeps the compiler's state, an initialised flag and the unit and package
   caches' generations; there is no real compiler behind it. */
#include <stddef.h>

static int initialised;
static long unitCacheGeneration;
static long packageCacheGeneration;

void CompilerInit0(void)
{
    initialised = 1;
    unitCacheGeneration = 0;
    packageCacheGeneration = 0;
}

/* Each clear starts a new, empty generation of the cache; NULL stands for the empty cache. */
void *ClearUnitCache(void)
{
    if (initialised)
        unitCacheGeneration++;
    return NULL;
}

void *ClearPackageCache(void)
{
    if (initialised)
        packageCacheGeneration++;
    return NULL;
}

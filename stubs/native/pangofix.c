/*
 * Host fix, not part of the program: Mono's libgdiplus 6.1 hands each PrivateFontCollection its own
 * fontconfig config and gives it to a Pango font map before any font is added; Debian's Pango 1.50
 * then never sees the fonts added later, so every Font made from the collection (MainFrm.FontReady)
 * fails with FontFamilyNotFound. Preloaded (LD_PRELOAD) by stubs/start-app.sh and the test command,
 * it tells the Pango font map of a config that the config changed whenever a font file is added to it.
 */
#define _GNU_SOURCE
#include <dlfcn.h>

#define MAX_MAPS 64

static void *maps[MAX_MAPS], *configs[MAX_MAPS];
static int count;

void pango_fc_font_map_set_config(void *map, void *config)
{
    void (*real)(void *, void *) = (void (*)(void *, void *))dlsym(RTLD_NEXT, "pango_fc_font_map_set_config");
    real(map, config);
    if (count < MAX_MAPS)
    {
        maps[count] = map;
        configs[count] = config;
        count++;
    }
}

int FcConfigAppFontAddFile(void *config, const unsigned char *file)
{
    int (*real)(void *, const unsigned char *) = (int (*)(void *, const unsigned char *))dlsym(RTLD_NEXT, "FcConfigAppFontAddFile");
    int result = real(config, file);
    void (*changed)(void *) = (void (*)(void *))dlsym(RTLD_DEFAULT, "pango_fc_font_map_config_changed");
    for (int i = 0; i < count && changed != 0; i++)
    {
        if (configs[i] == config)
            changed(maps[i]);
    }
    return result;
}

/* Stand-in for the card printer's native SDK library PelnovanApiW.dll; no device is driven.
 * Each printer is a file <name>.printer of "key value" lines in the folder that the
 * environment variable PELNOVAN_PRINTERS names. Build: gcc -shared -fPIC -o libPelnovanApiW.so */
#include <dirent.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define NO_PRINTER 1801
#define BAD_PARAM 87
#define NOT_SUPPORTED 50
#define SHORT_BUFFER 122
#define MAX_KEYS 32

typedef struct { char key[32]; char val[512]; } ENTRY;
typedef struct { char path[1024]; int n; ENTRY e[MAX_KEYS]; } PRINTER;

typedef struct {
    int32_t bmType, bmWidth, bmHeight, bmWidthBytes;
    int16_t bmPlanes, bmBitsPixel;
    uint8_t *bmBits;
} BITMAP;

typedef struct {
    uint32_t dwSize, dwReserve1, dwReserve2, dwFlags;
    uint8_t byOrientation, byCardThickness, byTransparentCard, byReserve[5];
    BITMAP *layer[6];
    void *lpReserve1, *lpReserve2;
} CARD_PRINT_PARAMETER;

typedef struct {
    uint8_t szTrack[3][256];
    uint8_t byTrackFlag, byEncodeMode, byCoercivity, byT2BPI, byRawLenT1, byRawLenT2, byRawLenT3;
    uint8_t byReserve[25];
} MAG_TRACK_DATA2;

static const char *folder(void)
{
    const char *dir = getenv("PELNOVAN_PRINTERS");
    return dir ? dir : ".";
}

/* UTF-16 from the managed side to UTF-8 */
static void narrow(const uint16_t *w, char *out, size_t size)
{
    size_t n = 0;
    for (; w && *w && n + 4 < size; w++) {
        unsigned c = *w;
        if (c < 0x80) out[n++] = (char)c;
        else if (c < 0x800) { out[n++] = (char)(0xC0 | c >> 6); out[n++] = (char)(0x80 | (c & 0x3F)); }
        else { out[n++] = (char)(0xE0 | c >> 12); out[n++] = (char)(0x80 | (c >> 6 & 0x3F)); out[n++] = (char)(0x80 | (c & 0x3F)); }
    }
    out[n] = 0;
}

static int load(const uint16_t *name, PRINTER *p)
{
    char printer[256], line[600];
    narrow(name, printer, sizeof printer);
    snprintf(p->path, sizeof p->path, "%s/%s.printer", folder(), printer);
    p->n = 0;
    FILE *f = fopen(p->path, "r");
    if (!f) return 0;
    while (fgets(line, sizeof line, f) && p->n < MAX_KEYS) {
        line[strcspn(line, "\r\n")] = 0;
        char *space = strchr(line, ' ');
        if (space) *space++ = 0;
        if (!*line) continue;
        snprintf(p->e[p->n].key, sizeof p->e[0].key, "%s", line);
        snprintf(p->e[p->n].val, sizeof p->e[0].val, "%s", space ? space : "");
        p->n++;
    }
    fclose(f);
    return 1;
}

static void save(const PRINTER *p)
{
    FILE *f = fopen(p->path, "w");
    if (!f) return;
    for (int i = 0; i < p->n; i++) fprintf(f, "%s %s\n", p->e[i].key, p->e[i].val);
    fclose(f);
}

static const char *get(const PRINTER *p, const char *key)
{
    for (int i = 0; i < p->n; i++)
        if (!strcmp(p->e[i].key, key)) return p->e[i].val;
    return "";
}

static uint32_t geti(const PRINTER *p, const char *key)
{
    return (uint32_t)strtoul(get(p, key), NULL, 0);
}

static void set(PRINTER *p, const char *key, const char *val)
{
    int i = 0;
    while (i < p->n && strcmp(p->e[i].key, key)) i++;
    if (i == MAX_KEYS) return;
    if (i == p->n) snprintf(p->e[p->n++].key, sizeof p->e[0].key, "%s", key);
    snprintf(p->e[i].val, sizeof p->e[0].val, "%s", val);
}

static void seti(PRINTER *p, const char *key, uint32_t val)
{
    char text[16];
    snprintf(text, sizeof text, "%u", val);
    set(p, key, text);
}

/* Writes the bitmap's rows as a binary PPM (24 bits, B G R made R G B) or PGM (8 bits). */
static void write_image(const char *path, const BITMAP *bmp)
{
    FILE *f = fopen(path, "wb");
    if (!f) return;
    int colour = bmp->bmBitsPixel == 24;
    fprintf(f, "P%d\n%d %d\n255\n", colour ? 6 : 5, bmp->bmWidth, bmp->bmHeight);
    for (int y = 0; y < bmp->bmHeight; y++) {
        const uint8_t *row = bmp->bmBits + (size_t)y * bmp->bmWidthBytes;
        for (int x = 0; x < bmp->bmWidth; x++) {
            if (colour) { fputc(row[3 * x + 2], f); fputc(row[3 * x + 1], f); fputc(row[3 * x], f); }
            else fputc(row[x], f);
        }
    }
    fclose(f);
}

uint32_t PELNOVAN_ApplyJobSettingW(const uint16_t *szPrinter, void *hDC, void *lpInDevMode, void *lpInJobProp)
{
    PRINTER p;
    return load(szPrinter, &p) ? 0 : NO_PRINTER;
}

uint32_t PELNOVAN_CheckPrinterStatusW(const uint16_t *szPrinter, uint32_t *lpdwStatus)
{
    PRINTER p;
    if (!load(szPrinter, &p)) return NO_PRINTER;
    *lpdwStatus = geti(&p, "status");
    return 0;
}

uint32_t PELNOVAN_DoCommandW(const uint16_t *szPrinter, uint32_t dwCommand)
{
    PRINTER p;
    if (!load(szPrinter, &p)) return NO_PRINTER;
    switch (dwCommand) {
    case 106: seti(&p, "count", 0); save(&p); return 0;
    case 100: case 105: case 202: case 203: case 204: case 205: case 206: case 207: case 209: return 0;
    default: return NOT_SUPPORTED;
    }
}

uint32_t PELNOVAN_FindComPortW(const uint16_t *szPrinter, uint32_t *lpdwMagPort, uint32_t *lpdwRFPort)
{
    PRINTER p;
    if (!load(szPrinter, &p)) return NO_PRINTER;
    *lpdwMagPort = geti(&p, "magport");
    *lpdwRFPort = geti(&p, "rfport");
    return 0;
}

uint32_t PELNOVAN_FindSCardReaderW(const uint16_t *szPrinter, uint16_t *szReaderNameW)
{
    PRINTER p;
    if (!load(szPrinter, &p)) return NO_PRINTER;
    const char *reader = get(&p, "reader");
    size_t i = 0;
    for (; reader[i]; i++) szReaderNameW[i] = (uint8_t)reader[i];
    szReaderNameW[i] = 0;
    return 0;
}

uint32_t PELNOVAN_GetDeviceInfoW(const uint16_t *szPrinter, uint32_t dwInfoType, char *lpInfoData, uint32_t *lpdwDataLen)
{
    static const char *keys[] = { NULL, "serial", "model", "firmware", NULL, "count", "position" };
    PRINTER p;
    if (!load(szPrinter, &p)) return NO_PRINTER;
    if (dwInfoType >= sizeof keys / sizeof keys[0] || !keys[dwInfoType]) return NOT_SUPPORTED;
    const char *text = get(&p, keys[dwInfoType]);
    uint32_t needed = (uint32_t)strlen(text) + 1;
    if (*lpdwDataLen < needed) { *lpdwDataLen = needed; return SHORT_BUFFER; }
    memcpy(lpInfoData, text, needed);
    *lpdwDataLen = needed;
    return 0;
}

uint32_t PELNOVAN_MoveCardW(const uint16_t *szPrinter, uint32_t dwPosition)
{
    PRINTER p;
    if (!load(szPrinter, &p)) return NO_PRINTER;
    switch (dwPosition) {
    case 1: case 3: case 4: case 5: case 6: case 7: case 10:
        seti(&p, "position", dwPosition);
        save(&p);
        return 0;
    default: return NOT_SUPPORTED;
    }
}

uint32_t PELNOVAN_MoveCard3W(const uint16_t *szPrinter, uint32_t dwPosition)
{
    return PELNOVAN_MoveCardW(szPrinter, dwPosition);
}

uint32_t PELNOVAN_SetExtraDataToHDC(void *hDC, uint32_t dwType, uint32_t x, uint32_t y, const BITMAP *lpBmp)
{
    char path[1024];
    if ((dwType != 2 && dwType != 5) || lpBmp->bmBitsPixel != 8) return BAD_PARAM;
    snprintf(path, sizeof path, "%s/hdc%u.pgm", folder(), dwType);
    write_image(path, lpBmp);
    return 0;
}

uint32_t PELNOVAN_PrintOneCardW(const uint16_t *szPrinter, const CARD_PRINT_PARAMETER *lpJobPara, const void *lpHeatEnergy, const void *lpHTSettings)
{
    static const char *names[] = { "FrontBGR", "FrontK", "FrontO", "BackBGR", "BackK", "BackO" };
    char path[1100];
    PRINTER p;
    if (!load(szPrinter, &p)) return NO_PRINTER;
    if (lpJobPara->dwSize != sizeof(CARD_PRINT_PARAMETER)) return BAD_PARAM;
    uint32_t card = geti(&p, "count") + 1;
    size_t base = strlen(p.path) - strlen(".printer");
    for (int i = 0; i < 6; i++) {
        const BITMAP *bmp = lpJobPara->layer[i];
        if (!bmp) continue;
        snprintf(path, sizeof path, "%.*s.%u.%s.%s", (int)base, p.path, card, names[i], bmp->bmBitsPixel == 24 ? "ppm" : "pgm");
        write_image(path, bmp);
    }
    seti(&p, "count", card);
    save(&p);
    return 0;
}

static const char *track_keys[] = { "track1", "track2", "track3" };

uint32_t PELNOVAN_WriteMagTrackDataW(const uint16_t *szPrinter, uint32_t dwCOM, const MAG_TRACK_DATA2 *lpTrackData)
{
    char text[257];
    PRINTER p;
    if (!load(szPrinter, &p)) return NO_PRINTER;
    if (dwCOM != geti(&p, "magport")) return 2;
    for (int i = 0; i < 3; i++) {
        if (!(lpTrackData->byTrackFlag & (1 << i))) continue;
        size_t len = strnlen((const char *)lpTrackData->szTrack[i], 256);
        memcpy(text, lpTrackData->szTrack[i], len);
        text[len] = 0;
        set(&p, track_keys[i], text);
    }
    save(&p);
    return 0;
}

uint32_t PELNOVAN_ReadMagTrackDataW(const uint16_t *szPrinter, uint32_t dwCOM, MAG_TRACK_DATA2 *lpTrackData)
{
    PRINTER p;
    if (!load(szPrinter, &p)) return NO_PRINTER;
    if (dwCOM != geti(&p, "magport")) return 2;
    uint8_t found = 0;
    for (int i = 0; i < 3; i++) {
        const char *text = get(&p, track_keys[i]);
        if (!(lpTrackData->byTrackFlag & (1 << i)) || !*text) continue;
        memset(lpTrackData->szTrack[i], 0, 256);
        memcpy(lpTrackData->szTrack[i], text, strnlen(text, 256));
        found |= (uint8_t)(1 << i);
    }
    lpTrackData->byTrackFlag = found;
    return 0;
}

static int wrong_password(const PRINTER *p, const uint16_t *szPasswd)
{
    char passwd[512];
    narrow(szPasswd, passwd, sizeof passwd);
    return strcmp(passwd, get(p, "password")) != 0;
}

uint32_t PELNOVAN_SetPasswordW(const uint16_t *szPrinter, const uint16_t *szCurrentPasswd, const uint16_t *szNewPasswdW)
{
    char next[512];
    PRINTER p;
    if (!load(szPrinter, &p)) return NO_PRINTER;
    if (wrong_password(&p, szCurrentPasswd)) return 86;
    narrow(szNewPasswdW, next, sizeof next);
    set(&p, "password", next);
    save(&p);
    return 0;
}

uint32_t PELNOVAN_SetSecurityModeW(const uint16_t *szPrinter, const uint16_t *szCurrentPasswd, int32_t nSecurityMode)
{
    PRINTER p;
    if (!load(szPrinter, &p)) return NO_PRINTER;
    if (wrong_password(&p, szCurrentPasswd)) return 86;
    seti(&p, "security", (uint32_t)nSecurityMode);
    save(&p);
    return 0;
}

static int is_printer(const struct dirent *entry)
{
    size_t len = strlen(entry->d_name);
    return len > 8 && !strcmp(entry->d_name + len - 8, ".printer");
}

uint32_t PELNOVAN_EnumUSBCardPrintersA(char *szPrinter, uint32_t *nBufferSize)
{
    struct dirent **entries;
    int n = scandir(folder(), &entries, is_printer, alphasort);
    uint32_t needed = 1;
    for (int i = 0; i < n; i++) needed += (uint32_t)strlen(entries[i]->d_name) - 8 + 1;
    uint32_t size = *nBufferSize;
    *nBufferSize = needed;
    if (size >= needed) {
        char *out = szPrinter;
        for (int i = 0; i < n; i++) {
            size_t len = strlen(entries[i]->d_name) - 8;
            memcpy(out, entries[i]->d_name, len);
            out[len] = 0;
            out += len + 1;
        }
        *out = 0;
    }
    for (int i = 0; i < n; i++) free(entries[i]);
    if (n > 0) free(entries);
    return size >= needed ? 0 : SHORT_BUFFER;
}

uint32_t PELNOVAN_EraseCardAreaW(const uint16_t *szPrinter, int32_t nLeft, int32_t nTop, int32_t nRight, int32_t nBottom)
{
    PRINTER p;
    if (!load(szPrinter, &p)) return NO_PRINTER;
    return nLeft < nRight && nTop < nBottom ? 0 : BAD_PARAM;
}

uint32_t PELNOVAN_SetStandbyParametersW(const uint16_t *szPrinter, uint8_t nPos, uint8_t nTime)
{
    PRINTER p;
    if (!load(szPrinter, &p)) return NO_PRINTER;
    seti(&p, "standbypos", nPos);
    seti(&p, "standbytime", nTime);
    save(&p);
    return 0;
}

uint32_t PELNOVAN_QueryCardLowSettingsW(const uint16_t *szPrinter, uint8_t *byMssg, uint8_t *bySound)
{
    PRINTER p;
    if (!load(szPrinter, &p)) return NO_PRINTER;
    *byMssg = (uint8_t)geti(&p, "message");
    *bySound = (uint8_t)geti(&p, "sound");
    return 0;
}

uint32_t PELNOVAN_SetCardLowSettingsW(const uint16_t *szPrinter, uint8_t byMssg, uint8_t bySound)
{
    PRINTER p;
    if (!load(szPrinter, &p)) return NO_PRINTER;
    seti(&p, "message", byMssg);
    seti(&p, "sound", bySound);
    save(&p);
    return 0;
}

uint32_t PELNOVAN_CheckCardLowMssgW(const uint16_t *szPrinter, uint8_t *byMssg)
{
    PRINTER p;
    if (!load(szPrinter, &p)) return NO_PRINTER;
    *byMssg = geti(&p, "cardlow") && geti(&p, "message");
    return 0;
}

/*
 * Stand-in for the native GCxGC heatmap renderer (miheatmap.dll) that TOFDSChart calls:
 * it keeps a chromatogram's points, folds them into an intensity map over the first and
 * second retention-time dimensions, and colours the map with the chart's gradients.
 * A plain renderer: every interpolation mode fills the map the same way (each point's
 * intensity spread over its column and up to the next point of the same modulation).
 */
#include <stdlib.h>
#include <string.h>
#include <math.h>

typedef struct
{
    int n;
    double *t;
    double *y;
    int w, h;
    double *map;
} SSData;

void *CreateSSPointData(double *times, double *intensities, int len)
{
    SSData *d = (SSData *)calloc(1, sizeof(SSData));
    if (!d || len <= 0)
        return d;
    d->n = len;
    d->t = (double *)malloc(sizeof(double) * len);
    d->y = (double *)malloc(sizeof(double) * len);
    memcpy(d->t, times, sizeof(double) * len);
    memcpy(d->y, intensities, sizeof(double) * len);
    return d;
}

void DestroySSPointData(void *p)
{
    SSData *d = (SSData *)p;
    if (!d)
        return;
    free(d->t);
    free(d->y);
    free(d->map);
    free(d);
}

int AllocatedMemory(void *p)
{
    SSData *d = (SSData *)p;
    if (!d)
        return 0;
    return (int)(sizeof(SSData) + sizeof(double) * (2 * (size_t)d->n + (size_t)d->w * d->h));
}

/* The map with its size, copied; RestoreIntensityData puts it back and frees the copy. */
void *BackupIntensityData(void *p, int *size)
{
    SSData *d = (SSData *)p;
    int cells = d ? d->w * d->h : 0;
    int *block = (int *)malloc(2 * sizeof(int) + sizeof(double) * cells);
    block[0] = d ? d->w : 0;
    block[1] = d ? d->h : 0;
    if (cells > 0)
        memcpy(block + 2, d->map, sizeof(double) * cells);
    *size = (int)(2 * sizeof(int) + sizeof(double) * cells);
    return block;
}

void RestoreIntensityData(void *p, void *data, int size)
{
    SSData *d = (SSData *)p;
    int *block = (int *)data;
    if (d && block)
    {
        int cells = block[0] * block[1];
        free(d->map);
        d->w = block[0];
        d->h = block[1];
        d->map = cells > 0 ? (double *)malloc(sizeof(double) * cells) : NULL;
        if (cells > 0)
            memcpy(d->map, block + 2, sizeof(double) * cells);
    }
    free(block);
}

/* Folds the points into a width x height map of the window X1..X2 (first dimension) and
 * Y1..Y2 (second dimension, time within the modulation); row 0 is the top (Y2). */
static void Fold(SSData *d, double mod, double phase, double X1, double Y1, double X2, double Y2, int w, int h)
{
    int i, x, y;
    free(d->map);
    d->w = w;
    d->h = h;
    d->map = (double *)calloc((size_t)w * h, sizeof(double));
    if (mod <= 0 || X2 <= X1 || Y2 <= Y1 || w <= 0 || h <= 0)
        return;
    for (i = 0; i < d->n; i++)
    {
        double start = floor((d->t[i] + phase) / mod) * mod - phase;
        double y0 = d->t[i] - start;
        double y1 = (i + 1 < d->n && d->t[i + 1] - start < mod) ? d->t[i + 1] - start : y0;
        int c0 = (int)floor((start - X1) / (X2 - X1) * w);
        int c1 = (int)floor((start + mod - X1) / (X2 - X1) * w);
        int r0 = h - 1 - (int)floor((y0 - Y1) / (Y2 - Y1) * h);
        int r1 = h - 1 - (int)floor((y1 - Y1) / (Y2 - Y1) * h);
        if (c1 <= c0)
            c1 = c0 + 1;
        if (r1 > r0)
        {
            int s = r0;
            r0 = r1;
            r1 = s;
        }
        for (x = c0 < 0 ? 0 : c0; x < c1 && x < w; x++)
            for (y = r1 < 0 ? 0 : r1; y <= r0 && y < h; y++)
                if (d->y[i] > d->map[y * w + x])
                    d->map[y * w + x] = d->y[i];
    }
}

void CreateIntensityMapNearestNeighbour(void *p, double mod, double phase, double X1, double Y1, double X2, double Y2, int w, int h)
{
    if (p) Fold((SSData *)p, mod, phase, X1, Y1, X2, Y2, w, h);
}

void CreateIntensityMapBiLinear(void *p, double mod, double phase, double X1, double Y1, double X2, double Y2, int w, int h)
{
    if (p) Fold((SSData *)p, mod, phase, X1, Y1, X2, Y2, w, h);
}

void CreateIntensityMapBiCubic(void *p, double mod, double phase, double X1, double Y1, double X2, double Y2, int w, int h)
{
    if (p) Fold((SSData *)p, mod, phase, X1, Y1, X2, Y2, w, h);
}

void CreateIntensityMapSpline(void *p, double mod, double phase, double X1, double Y1, double X2, double Y2, int w, int h, int mode, int uselog)
{
    if (p) Fold((SSData *)p, mod, phase, X1, Y1, X2, Y2, w, h);
}

/* Colours the map into 32-bit ARGB rows: the share of the maximum intensity, taken between
 * the lower and upper bounds, picks a colour of the pixel's gradient (select holds four floats
 * per pixel whose integer part is the gradient index; 255 masks the pixel). */
void ApplyPalette(void *p, unsigned char *bits, int **grads, int *gradSize, int nGrads, double maxI,
                  float low, float high, int contours, int w, int h, int stride, float *select)
{
    SSData *d = (SSData *)p;
    int x, y;
    if (!d || !d->map || !bits)
        return;
    if (maxI <= 0)
    {
        for (x = 0; x < d->w * d->h; x++)
            if (d->map[x] > maxI)
                maxI = d->map[x];
    }
    if (maxI <= 0)
        maxI = 1;
    for (y = 0; y < h && y < d->h; y++)
    {
        int *row = (int *)(bits + (size_t)y * stride);
        for (x = 0; x < w && x < d->w; x++)
        {
            int g = select ? (int)select[((size_t)y * w + x) * 4] : 0;
            double f;
            int len, k;
            if (g == 255)
            {
                row[x] = 0;
                continue;
            }
            if (g < 0 || g >= nGrads)
                g = 0;
            f = d->map[y * d->w + x] / maxI;
            f = (high > low) ? (f - low) / (high - low) : f;
            if (f < 0) f = 0;
            if (f > 1) f = 1;
            len = gradSize[g];
            k = (int)(f * (len - 1));
            row[x] = len > 0 ? grads[g][k] : 0;
        }
    }
}

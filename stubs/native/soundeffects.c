/* Stand-in for the native SoundEffects library that 005 SingingTool.Library imports
 * (ReverbSampleProvider.cs, SoundEffectUtil.cs): a feedback delay (comb) per channel whose loop
 * delay and decay follow the preset's delay time. A preset index outside 0..18 gives no wet signal.
 * The state is one malloc block, since the managed side releases it with Marshal.FreeHGlobal,
 * which is free() on Linux. */
#include <math.h>
#include <stdlib.h>
#include <string.h>

static const float DelayTimes[19] = { 1.7f, 1.1f, 1.2f, 1.3f, 1.3f, 1.7f, 1.7f, 0.6f, 0.7f, 0.7f,
                                      0.8f, 1.0f, 1.0f, 0.3f, 0.3f, 1.0f, 1.0f, 4.5f, 10.0f };

typedef struct {
    int length; /* loop delay in samples; 0 for no reverb */
    int pos;
    float feedback;
    float lines[]; /* left line, then right line */
} Reverb;

float CalcReverbDelayTimeInSec(int sampleRate, int presetIndex)
{
    (void)sampleRate;
    return presetIndex >= 0 && presetIndex < 19 ? DelayTimes[presetIndex] : 0.0f;
}

/* The loop delay is a twentieth of the delay time and each pass loses 3 dB, so the tail has
 * fallen by 60 dB when the delay time has passed. */
void *InitializeReverbWithPresetIndex(int sampleRate, int presetIndex)
{
    float seconds = CalcReverbDelayTimeInSec(sampleRate, presetIndex);
    int length = seconds > 0 ? (int)(sampleRate * seconds / 20) + 1 : 0;
    Reverb *r = malloc(sizeof(Reverb) + 2 * (size_t)length * sizeof(float));
    r->length = length;
    r->pos = 0;
    r->feedback = (float)pow(10.0, -3.0 / 20.0);
    memset(r->lines, 0, 2 * (size_t)length * sizeof(float));
    return r;
}

/* Writes the wet signal only, planar: sampleSize left samples, then sampleSize right samples. */
void DoReverb(void *manager, const float *inputBufLeft, const float *inputBufRight,
              float *outputBuf, int sampleSize)
{
    Reverb *r = manager;
    if (r->length == 0) {
        memset(outputBuf, 0, 2 * (size_t)sampleSize * sizeof(float));
        return;
    }
    float *left = r->lines, *right = r->lines + r->length;
    for (int i = 0; i < sampleSize; i++) {
        outputBuf[i] = left[r->pos];
        outputBuf[sampleSize + i] = right[r->pos];
        left[r->pos] = inputBufLeft[i] + left[r->pos] * r->feedback;
        right[r->pos] = inputBufRight[i] + right[r->pos] * r->feedback;
        r->pos = (r->pos + 1) % r->length;
    }
}

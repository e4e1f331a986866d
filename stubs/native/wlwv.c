/* Stand-in for the native WLWV vocoder library that 009 WLWV.Core (WorldVocoder.cs) imports.
 * It renders 48 kHz float32 samples, 240 per 5 ms frame. The parameter buffer is read as one
 * float32 F0 in Hz per frame; a frame with no entry, or an F0 outside (0, 24000), is silent. */
#include <math.h>
#include <stdlib.h>

#define SAMPLES_PER_FRAME 240
#define SAMPLE_RATE 48000.0

typedef struct {
    volatile int stop;
    int complete;
    int validEnd;
} Vocoder;

void *NewVocoder(void)
{
    Vocoder *v = calloc(1, sizeof(Vocoder));
    v->validEnd = -1;
    return v;
}

void DeleteVocoder(void *vocoder)
{
    free(vocoder);
}

/* Fills frames startFromFrameIndex..allFrameCount-1 at their places in the wave buffer, which
 * holds the whole piece from frame 0, as far as the buffer reaches. */
void DoSynthProcess(void *vocoder, const void *paramBuf, int paramBufSize, void *waveBuf,
                    int waveBufByteSize, int allFrameCount, int startFromFrameIndex)
{
    Vocoder *v = vocoder;
    const float *f0 = paramBuf;
    float *wave = waveBuf;
    int sampleCount = waveBufByteSize / (int)sizeof(float);
    double phase = 0;
    v->stop = 0;
    v->complete = 0;
    v->validEnd = -1;
    for (int frame = 0; frame < allFrameCount; frame++) {
        if (v->stop)
            return;
        double hz = frame < paramBufSize / (int)sizeof(float) ? f0[frame] : 0;
        if (!(hz > 0 && hz < SAMPLE_RATE / 2))
            hz = 0;
        for (int k = 0; k < SAMPLES_PER_FRAME; k++) {
            int i = frame * SAMPLES_PER_FRAME + k;
            phase = fmod(phase + 2 * M_PI * hz / SAMPLE_RATE, 2 * M_PI);
            if (frame >= startFromFrameIndex && i < sampleCount) {
                wave[i] = hz > 0 ? (float)(0.5 * sin(phase)) : 0.0f;
                v->validEnd = i;
            }
        }
    }
    v->complete = 1;
}

void StopSynth(void *vocoder)
{
    ((Vocoder *)vocoder)->stop = 1;
}

/* The managed side marshals bool as a 4-byte int. */
int IsSynthComplete(void *vocoder)
{
    return ((Vocoder *)vocoder)->complete;
}

int GetValidEndSampleIndex(void *vocoder)
{
    return ((Vocoder *)vocoder)->validEnd;
}

/*
 * Contract that converts a QuantifiedScore into a ScoreTemplate.
 */
using System;

namespace VeltaFen.Core.Music
{
    public interface IScoreBinaryConvertor
    {
        ScoreTemplate Convert(QuantifiedScore score);
    }
}

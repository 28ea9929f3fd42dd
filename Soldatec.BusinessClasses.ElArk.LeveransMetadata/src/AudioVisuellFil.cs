/*
 * Extends the general file record with descriptive fields for an audiovisual file (title, place,
 * time, creator, rights, related register) and with technical fields for its video track (coding,
 * bitrate, frame size, aspect ratio) and its audio track (coding, bitrate, channels, bits per
 * sample, sampling frequency). Every value is a plain string, so nothing here checks a format or a
 * unit.
 */
using System;

namespace Soldatec.BusinessClasses.ElArk.LeveransMetadata;

[Serializable]
public class AudioVisuellFil : Fil
{
    public string Titel { get; set; }
    public string Plats { get; set; }
    public string Tidpunkt { get; set; }
    public string Beskrivning { get; set; }
    public string Upphovsman { get; set; }
    public string Rattigheter { get; set; }
    public string TillhorandeRegister { get; set; }
    public string RelationTill { get; set; }
    public string VisualCodingName { get; set; }
    public string VisualFormatVersion { get; set; }
    public string VisualBitrateMode { get; set; }
    public string VisualCodingBitrate { get; set; }
    public string Bildbredd { get; set; }
    public string Bildhojd { get; set; }
    public string AspectRatio { get; set; }
    public string AudioCodingName { get; set; }
    public string AudioFormatVersion { get; set; }
    public string AudioBitrateMode { get; set; }
    public string AudioCodingBitrate { get; set; }
    public string AudioChannels { get; set; }
    public string AudioBitsPerSample { get; set; }
    public string SamplingsFrequency { get; set; }
}

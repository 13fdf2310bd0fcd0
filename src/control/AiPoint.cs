/*
 * Holds one traced polygon and the pixel value it came from.
 */
using OpenCvSharp;
using System;
using System.Collections.Generic;

namespace LabelImge.control
{
    public class AiPoint
    {
        public List<CvPoint> CvPoints { get; set; }
        public int Index { get; set; }
    }
}

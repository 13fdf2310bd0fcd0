/*
 * Carries a message string and at most one payload, a Mat or a TagInfo, depending on the
 * constructor; the other payload stays null. The setters are private, so the values cannot change
 * after the event is raised.
 */
using OpenCvSharp;
using System;

namespace LabelImge.control
{
    public class ModelEventArgs : EventArgs
    {
        public string Message { get; private set; }

        public Mat image { get; private set; }
        public TagInfo tagInfo { get; private set; }
        public ModelEventArgs(string message)
        {
            Message = message;
        }
        public ModelEventArgs(string message, Mat _image)
        {
            Message = message;
            image= _image;
        }
        public ModelEventArgs(string message, TagInfo _tagInfo)
        {
            Message = message;
            tagInfo=_tagInfo;
        }
    }
}

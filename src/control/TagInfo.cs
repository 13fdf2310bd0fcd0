/*
 * Represents one tag row for a polygon: its colour, description, visibility flag and the ID of its
 * polygon. Changing IsSelected or SetClass raises the property change and then invokes RequestDisp
 * with "显示". The annotation view model uses that message to show or hide the matching polygon.
 */
using GalaSoft.MvvmLight;
using System;
using System.Windows.Media;

namespace LabelImge.control
{
    public class TagInfo : ObservableObject
    {
        //通过他来实现bool 和ViewModel的属性映射
        public EventHandler<ModelEventArgs> RequestDisp;
        private bool isSelected;
        private Brush labelBackground;
        private string description;
        /// <summary>
        /// ID of the matching polygon, which is its position in cvDraws.
        /// </summary>
        public int cvPolygonsIndex { get; set; }
        private bool setClass = false;
        /// <summary>
        /// RequestDisp is a public delegate field, not an event, so outside code can also replace
        /// or invoke it. With no handler attached, this call does nothing.
        /// </summary>
        private void OnRequestDisp(string str)
        {
            RequestDisp?.Invoke(this, new ModelEventArgs(str));//给窗体提供通知
        }
        /// <summary>
        /// 设置id
        /// </summary>
        public bool SetClass
        {
            // Notifies and raises "显示" on every assignment, even when the value is unchanged.
            get => setClass; set
            {
                setClass = value;
                RaisePropertyChanged(() => SetClass);
                OnRequestDisp("显示");
            }
        }
        /// <summary>
        /// 是否显示区域
        /// </summary>
        public bool IsSelected
        {
            get => isSelected; set
            {
                // The handler reads this field after the assignment, so the polygon gets the new
                // value.
                isSelected = value;
                RaisePropertyChanged(() => IsSelected);
                OnRequestDisp("显示");
            }
        }
        /// <summary>
        /// 区域绘制颜色
        /// </summary>
        public Brush LabelBackground
        {
            get => labelBackground;
            set
            {
                labelBackground = value;
                RaisePropertyChanged(() => LabelBackground);
            }
        }
        /// <summary>
        /// 标签描述
        /// </summary>
        public string Description
        {
            get => description;
            set
            {
                description = value;
                RaisePropertyChanged(() => Description);
            }
        }
    }
}

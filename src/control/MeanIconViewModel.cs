/*
 * Provides the left icon bar's commands. Each command builds a new RelayCommand on every read, and
 * running it only raises DrawExecuted with the name of a functionalCategory value as the message.
 * The listener decides from that string which drawing, navigation, zoom or save action to take, so
 * renaming an enum value changes the message it receives. No command has a CanExecute condition,
 * so all of them stay enabled.
 */
using System;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace LabelImge.control
{
    /// <summary>
    /// 左侧图标栏
    /// </summary>
    public class MeanIconViewModel:ObservableObject
    {
        #region 委托方法

        /// <summary>
        /// Raises "绘制多边形" to start a polygon.
        /// </summary>
        public RelayCommand Draw
        {
            get => new RelayCommand(() =>
            {
                var message = functionalCategory.绘制多边形.ToString();
                DrawExecuted?.Invoke(this, new ModelEventArgs(message));
                               

            });
        }
        /// <summary>
        /// Raises "上一张图片"; the listener chooses the image.
        /// </summary>
        public RelayCommand LastImage
        {
            get => new RelayCommand(() =>
            {
                var message = functionalCategory.上一张图片.ToString();
                DrawExecuted?.Invoke(this, new ModelEventArgs(message));

            });
        }
      
        public RelayCommand NextImage
        {
            get => new RelayCommand(() =>
            {
                var message = functionalCategory.下一张图片.ToString();
                DrawExecuted?.Invoke(this, new ModelEventArgs(message));

            });
        }
        /// <summary>
        /// Raises "回退"; the listener does the undo step itself.
        /// </summary>
        public RelayCommand ComeBack
        {
            get => new RelayCommand(() =>
            {
                var message = functionalCategory.回退.ToString();
                DrawExecuted?.Invoke(this, new ModelEventArgs(message));

            });
        }
        /// <summary>
        /// DrawOver and DrawCancel raise "标注完成" and "标注取消", which end the current drawing in
        /// opposite ways.
        /// </summary>
        public RelayCommand DrawOver
        {
            get => new RelayCommand(() =>
            {
                var message = functionalCategory.标注完成.ToString();
                DrawExecuted?.Invoke(this, new ModelEventArgs(message));

            });
        }
        public RelayCommand DrawCancel
        {
            get => new RelayCommand(() =>
            {
                var message = functionalCategory.标注取消.ToString();
                DrawExecuted?.Invoke(this, new ModelEventArgs(message));

            });
        }
        /// <summary>
        /// Despite its name, this raises "编辑多边形".
        /// </summary>
        public RelayCommand ChangeClass
        {
            get => new RelayCommand(() =>
            {
                var message = functionalCategory.编辑多边形.ToString();
                DrawExecuted?.Invoke(this, new ModelEventArgs(message));

            });
        }
        public RelayCommand DelTag
        {
            get => new RelayCommand(() =>
            {
                var message = functionalCategory.删除多边形.ToString();
                DrawExecuted?.Invoke(this, new ModelEventArgs(message));


            });
        }
        /// <summary>
        /// Raises "保存"; saving itself happens in the listener.
        /// </summary>
        public RelayCommand SaveTag
        {
            get => new RelayCommand(() =>
            {
                var message = functionalCategory.保存.ToString();
                DrawExecuted?.Invoke(this, new ModelEventArgs(message));

            });
        }
        /// <summary>
        /// ZoomMax, ZoomSmall and FitWindows raise "放大", "缩小" and "适应窗口" for the view to handle.
        /// </summary>
        public RelayCommand ZoomMax
        {
            get => new RelayCommand(() =>
            {
                var message = functionalCategory.放大.ToString();
                DrawExecuted?.Invoke(this, new ModelEventArgs(message));

            });
        }
        public RelayCommand ZoomSmall
        {
            get => new RelayCommand(() =>
            {
                var message = functionalCategory.缩小.ToString();
                DrawExecuted?.Invoke(this, new ModelEventArgs(message));

            });
        }
        public RelayCommand FitWindows
        {
            get => new RelayCommand(() =>
            {
                var message = functionalCategory.适应窗口.ToString();
                DrawExecuted?.Invoke(this, new ModelEventArgs(message));

            });
        }
        public RelayCommand ShowHide
        {
            get => new RelayCommand(() =>
            {
                var message = functionalCategory.显示隐藏.ToString();
                DrawExecuted?.Invoke(this, new ModelEventArgs(message));

            });
        }
        #endregion
        #region event 
        /// <summary>
        /// The only output of this class; with no subscriber, running a command does nothing.
        /// </summary>
        public event EventHandler<ModelEventArgs> DrawExecuted;
        #endregion
    }
}

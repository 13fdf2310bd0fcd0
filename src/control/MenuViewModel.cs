/*
 * Backs the main menu. Most commands raise MenuExecuted with the name of a functionalMenuCategory
 * value and leave the work to the listener. The settings and AI-parameter commands open modal
 * windows directly, and Exit shuts the application down. The settings and AI-loading view models
 * are made once in the constructor and reused, so values entered in the settings window persist
 * between openings.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using LabelImge.view;
using System;
using System.Collections.Generic;
using System.Windows;

namespace LabelImge.control
{
    public class MenuViewModel : ObservableObject
    {
        private bool isOprn = false;
        public AILoadViewModel aILoadViewModel;
        public SetWindowsViewModel setWindowsViewModel;
        public MenuViewModel()
        {
            // The same SetWindowsViewModel is handed to every settings window this class opens.
            setWindowsViewModel = new SetWindowsViewModel();
            aILoadViewModel = new AILoadViewModel();
         
        }
        public bool IsOprn
        {
            get
            {

                return isOprn;
            }

            set
            {
                isOprn = value;
                RaisePropertyChanged(() => IsOprn);

            }
        }
        #region 委托方法
        public event EventHandler<ModelEventArgs> MenuExecuted;
        public RelayCommand SetPara
        {
            get => new RelayCommand(() =>
            {
                // The listener receives "设置" before the window is shown.
                SetWindow setWindow = new SetWindow();
                var message = functionalMenuCategory.设置.ToString();
                MenuExecuted?.Invoke(this, new ModelEventArgs(message));
                setWindow.DataContext = setWindowsViewModel;
                // The handler is removed when the window has closed, so only this window reacts.
                EventHandler close = (s, e) => setWindow.Close();
                setWindowsViewModel.RequestClose += close; // 订阅RequestClose事件
                setWindow.Topmost = true;
                // ShowDialog blocks until the window is closed, either by the user or through
                // RequestClose.
                setWindow.ShowDialog();
                setWindowsViewModel.RequestClose -= close;

            });
        }
        public RelayCommand CreateProject
        {
            get => new RelayCommand(() =>
            {
                //功能选择

                var message = functionalMenuCategory.新建工程.ToString();
                MenuExecuted?.Invoke(this, new ModelEventArgs(message));

            });
        }
        public RelayCommand LoadProject
        {
            get => new RelayCommand(() =>
            {
                var message = functionalMenuCategory.读取工程.ToString();
                MenuExecuted?.Invoke(this, new ModelEventArgs(message));

            });
        }
       
        public RelayCommand Exit
        {
            get => new RelayCommand(() =>
            {
                // Ends the whole application without raising a message.
                Application.Current.Shutdown();

            });
        }
        /// <summary>
        /// 转换模块功能跳转
        /// </summary>

        public RelayCommand ConverterTxt
        {
            get => new RelayCommand(() =>
            {
                //功能选择

                var message = functionalMenuCategory.数据转换.ToString();
                MenuExecuted?.Invoke(this, new ModelEventArgs(message));

            });
        }

        public RelayCommand AllConverterClass
        {
            get => new RelayCommand(() =>
            {
                //功能选择

                var message = functionalMenuCategory.批量转换.ToString();
                MenuExecuted?.Invoke(this, new ModelEventArgs(message));

            });
        }
        public RelayCommand OpenImageFolder
        {
            get => new RelayCommand(() =>
            {
                //功能选择

                var message = functionalMenuCategory.图片文件夹.ToString();
                MenuExecuted?.Invoke(this, new ModelEventArgs(message));

            });
        }
        #endregion
        #region AI功能
        public RelayCommand AI_Init
        {
            get => new RelayCommand(() =>
            {
                var message = functionalMenuCategory.初始化AI.ToString();
                MenuExecuted?.Invoke(this, new ModelEventArgs(message));

               

            });
        }
        public RelayCommand AI_Para
        {
            get => new RelayCommand(() =>
            {
                // Opens modally without setting a data context and without raising a message.
                AI_Window aiWindow = new AI_Window();
                aiWindow.ShowDialog();
    

            });
        }
        public RelayCommand AI_Inf
        {
            get => new RelayCommand(() =>
            {
                var message = functionalMenuCategory.智能标注.ToString();
                MenuExecuted?.Invoke(this, new ModelEventArgs(message));
            });
        }
        public RelayCommand AI_Train
        {
            get => new RelayCommand(() =>
            {
                // Reaches TrainAI through a static member of AI_Window, so no window instance is
                // created here.
                AI_Window.aI_WindowsViewMode.TrainAI.Execute(null);

            });
        }

        /// <summary>
        /// Runs the AI model on the image at the given path and returns the points it found.
        /// </summary>
        public List<AiPoint> Run(string MatPath)
        {
      
            return aILoadViewModel.Run(MatPath);
        }
        #endregion
    }
}

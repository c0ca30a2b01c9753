/*
 * Lets only one launcher process run at a time and hands off to an already open login window.
 * OnStartup takes ownership of a named launcher mutex and exits at once if another process created
 * it first. It then probes a second named mutex: if this process created it, it is released
 * straight away and startup goes on. If it already existed, the window with the given title is
 * sent a custom show message and this process exits. The launcher mutex stays owned until OnExit
 * calls CloseMutex, which closes both handles.
 */
using System;
using System.Diagnostics;
using System.Windows;

namespace AutoNetPlayLauncher
{
    /// <summary>
    /// App.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// 런처 중복 방지 뮤텍스
        /// </summary>
        private const string AUTONETFLIX_LAUNCHER_MUTEX_NAME = "lgjhlkgjlsjfoiwefhjldshflh";
        /// <summary>
        /// 로그인 창 표시 여부 체크 뮤텍스
        /// </summary>
        private const string AUTONETFLIX_LOGIN_MUTEX_NAME = "sdlkhfldskfhlksdhflsdkfhldskdsklhf";

        private System.Threading.Mutex AutoNetFlixLauncherMutex;
        private System.Threading.Mutex AutoNetFlixLoginMutex;

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        public static extern IntPtr FindWindow(String lpClassName, String lpWindowName);

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        public static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// 0x0400 + 2 = 0x0402 (1026), an application-defined message in the WM_USER range that the
        /// receiving window must handle itself.
        /// </summary>
        public const int WM_USER_SHOWWINDOW = 0x0400 + 2;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            try
            {
                bool result;
                // Owning the mutex on creation keeps it held until CloseMutex; result is false
                // when the name already existed in another process.
                AutoNetFlixLauncherMutex = new System.Threading.Mutex(true, AUTONETFLIX_LAUNCHER_MUTEX_NAME, out result);

                if (!result)
                {
                    Environment.Exit(0);
                    return;
                }

                bool loginMutexResult = true;
                // Only whether the mutex already existed decides the path, not which thread holds
                // it.
                AutoNetFlixLoginMutex = new System.Threading.Mutex(true, AUTONETFLIX_LOGIN_MUTEX_NAME, out loginMutexResult);

                if (loginMutexResult)
                {
                    // Releasing at once keeps just the handle, so CloseMutex only closes it.
                    AutoNetFlixLoginMutex.ReleaseMutex();
                }
                else
                {
                    IntPtr hwnd = FindWindow(null, "ZalriMexNetFlixLogIn");

                    if (!hwnd.Equals(IntPtr.Zero))
                    {
                        SendMessage(hwnd, WM_USER_SHOWWINDOW, IntPtr.Zero, IntPtr.Zero);
                    }

                    Environment.Exit(0);
                    return;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only traced, and startup continues with whichever mutexes were
                // created.
                System.Diagnostics.Trace.WriteLine(ex.ToString());
            }


        }

        protected override void OnExit(ExitEventArgs e)
        {
            CloseMutex();

            base.OnExit(e);
        }

        private void CloseMutex()
        {
            if(AutoNetFlixLauncherMutex != null)
            {
                // Only this mutex is still owned, so only it needs releasing before Close.
                AutoNetFlixLauncherMutex.ReleaseMutex();     // 뮤텍스 해제
                AutoNetFlixLauncherMutex.Close();
                AutoNetFlixLauncherMutex = null;
            }

            if (AutoNetFlixLoginMutex != null)
            {
                AutoNetFlixLoginMutex.Close();
                AutoNetFlixLoginMutex = null;
            }          
        }

    }
}

/*
 * Commands sent to the splash screen; Message is the only member.
 */
using DevExpress.XtraSplashScreen;

namespace Expert.Forms.Utils;
public enum SplashScreenCommand
{
    Message
}

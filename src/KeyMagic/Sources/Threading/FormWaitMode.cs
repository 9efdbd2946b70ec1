/*
 * Ways a form can show that it is busy waiting.
 */
namespace KeyMagic.Sources.Threading {

  public enum FormWaitMode {

    StatusStrip_ColorGradient,

    StatusStrip_ColorSolid,

    Panel_SplashScreen,

    ProgressBar

  }
}

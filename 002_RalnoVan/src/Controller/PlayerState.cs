/*
 * Names the states a player can be in, with None as a fallback value.
 */
using RalnoVan.Properties;
using RalnoVan.Report;
using RalnoVan.View;

namespace RalnoVan.Controller
{
  public enum PlayerState
  {
    Playing,
    FastForward,
    Paused,
    Stopped,
    SettingTimeSpan,
    MovingHead,
    ResettingTail,
    Rewinding,
    None
  }
}

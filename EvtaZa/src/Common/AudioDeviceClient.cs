/*
 * Declares an abstract base whose subclasses must implement a parameterless Initialize.
 */
namespace EvtaZa.Common
{
  public abstract class AudioDeviceClient<T>
  {
    public abstract void Initialize();
  }
}

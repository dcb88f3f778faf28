/*
 * Contract for each settings page: Initialize loads it, IsValid gates it, SaveStateToRepository
 * persists it, and ViewModel exposes it.
 */
namespace Daltemex.Moxie.DSConfiguration.BusinessLogic
{
  public abstract class ConfigurationBusinessLogic
  {
    public abstract bool IsValid();

    public abstract void Initialize();

    public abstract void RefreshState();

    public abstract void SaveStateToRepository();

    public abstract Daltemex.Moxie.DSConfiguration.ViewModels.DSConfigurationViewModel ViewModel
    {
      get;
    }
  }
}

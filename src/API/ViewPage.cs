/*
 * A content page that creates its own view model of type T and sets it as the binding context, so
 * bindings resolve against it.
 */
using Xamarin.Forms;
using Brarotec.Interfaces;

namespace Brarotec.API
{
public class ViewPage<T> : ContentPage
  where T : IViewModel, new()
{
  private readonly T gViewModel;

  public T ViewModel => gViewModel;

  public ViewPage()
  {
      gViewModel = new T();
        BindingContext = gViewModel;
  }
}
}

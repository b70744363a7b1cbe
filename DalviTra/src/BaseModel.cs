/*
 * Common base for models, inheriting change notification from MVVM Light's ObservableObject.
 */
using GalaSoft.MvvmLight;

public class BaseModel:ObservableObject
{
    public BaseModel()
    {

    }
}

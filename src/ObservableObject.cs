/*
 * Implements INotifyPropertyChanged. The event starts with an empty handler, so raising it needs
 * no null check.
 */
using System.ComponentModel;

public class ObservableObject : INotifyPropertyChanged{
    public ObservableObject(){
    }

    public event PropertyChangedEventHandler PropertyChanged = delegate { };

    public void RaisePropertyChanged(string propertyName){
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }
}

/*
 * Holds an add-on category's id, name and URL as a data contract that can also be
 * binary-serialized, and offers a property-change event. The setters don't call OnPropertyChanged,
 * so the event is raised only when a subclass calls that method.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Dratavo.AddOns
{
    [Serializable]
    [DataContract(Namespace="Dratavo.AddOns")]
    public class AddOnCategory : INotifyPropertyChanged
    {
        /// <summary>
        /// Keeping the event's backing field out of binary serialization stops subscribers from
        /// being serialized along with the category.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(String name)
        {
            // Copying the delegate to a local first means a subscriber removed on another thread
            // between the check and the call can't cause a null invocation.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        [DataMember] 
        public Int32 Id { get; set; }

        [DataMember] 
        public String Name { get; set; }

        [DataMember] 
        public String URL { get; set; }

        public AddOnCategory()
        {
        }

        public AddOnCategory(Int32 pId, String pName, String pURL)
        {
            Id = pId;
            Name = pName;
            URL = pURL;
        }
    }
}

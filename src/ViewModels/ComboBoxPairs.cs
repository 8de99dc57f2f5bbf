namespace Gifster.ViewModels
{
    /// <summary>
    /// Pairs a display name with a value of type T for binding a ComboBox item; Description is
    /// never set by either constructor.
    /// </summary>
    public class ComboBoxPairs<T>
    { 
        /// <summary>
        /// Name for ComboBox view to display
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Description for ComboBox to display
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Name corresponding value
        /// </summary>
        public T Value { get; set; } 

        /// <summary>
        /// Default constructor
        /// </summary>
        public ComboBoxPairs()
        {              
        }

        /// <summary>
        /// Parammeterized constructor
        /// </summary>
        /// <param name="name">Name</param>
        /// <param name="value">Corresponding value</param>
        public ComboBoxPairs(string name, T value)
        {
            // The name and value come as a pair, so the displayed text always matches the value it
            // selects.
            Name = name;
            Value = value;
        }
    }
}

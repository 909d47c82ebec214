namespace AutoCadMenu
{
    public class AssemblyInfoAttribute: System.Attribute
    {
        /// <summary>
        /// Constructor of class
        /// </summary>
        public AssemblyInfoAttribute(string str)
        {
         
        }
    }
}

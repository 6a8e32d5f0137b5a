using SQLite;
using AlsaTix.Data.Templates;
using AlsaTix.EntityFramework;

namespace AlsaTix.Data.Tables
{
    /// <summary>
    /// A task row that adds nothing to GuidBase.
    /// </summary>
    public class Task : GuidBase
    {
        
        public Task()
        {
        }

    }
 
    
}

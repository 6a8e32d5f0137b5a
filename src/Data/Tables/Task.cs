/*
 * Task row that adds nothing to GuidBase.
 */
using SQLite;
using AlsaTix.Data.Templates;

namespace AlsaTix.Data.Tables
{
    public class Task : GuidBase
    {
        
        public Task()
        {
        }

    }
 
    
}

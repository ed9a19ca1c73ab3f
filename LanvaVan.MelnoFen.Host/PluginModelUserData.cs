/*
 * Maps rows of the user_data table to UserData objects and back. Every data state that is read or
 * inserted is handed to its User through Add, so each user collects all of its stored states.
 */
using LanvaVan.MelnoFen.Lib;

namespace LanvaVan.MelnoFen.Host
{
    /// <summary> Die Datenstände der Benutzer; jeder neue Stand wird dem Benutzer angehängt. </summary>
    public class PluginModelUserData : PluginModelRecord<UserData>
    {
        public PluginModelUserData()
            : base("user_data", "user:id", "pass_hash:text", "fore_name:text", "sur_name:text")
        {
        }

        protected override UserData RowToObject()
        {
            // The user column is resolved to its User object with Read<User>, and the three text
            // columns are read by name through their ordinals.
            return new UserData(Read<User>("user"), ReadString(Reader.GetOrdinal("pass_hash")),
                                ReadString(Reader.GetOrdinal("fore_name")), ReadString(Reader.GetOrdinal("sur_name")));
        }

        protected override object[] ObjectToInsertParams(UserData data)
        {
            // The values are in the order of the columns named in the constructor: user,
            // pass_hash, fore_name, sur_name.
            return new object[] { data.User, data.PassHash, data.ForeName, data.SurName };
        }

        protected override void AfterSelect(UserData data)
        {
            // Both a loaded state and a newly inserted one reach the user, so the user sees states
            // from both the database and this session.
            data.User.Add(data);
        }

        protected override void AfterInsert(UserData data)
        {
            data.User.Add(data);
        }
    }
}

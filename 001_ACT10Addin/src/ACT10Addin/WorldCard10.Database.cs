using System;
using Act.Framework.Contacts;
using Act.Framework.Fields;

namespace ACT10Addin
{
    public partial class WorldCard10
    {
        /// <summary>
        /// Finds the contact field whose display name (ignoring case) and data type match, or
        /// null when there is none. A lookup that throws sets out_Successful to false, so
        /// GetCustomFieldDescriptor tries again.
        /// </summary>
        private ContactFieldDescriptor GetCustomFieldDescriptorinACTDatabase(ref string in_DisplayName,
            FieldDataType in_FieldDataType, ref bool out_Successful)
        {
            try
            {
                ContactFieldDescriptor[] fields = m_ActFramework.Contacts.GetContactFieldDescriptors();
                out_Successful = true;
                for (int i = 0; i < fields.Length; i++)
                {
                    if (string.Compare(fields[i].DisplayName, in_DisplayName, true) == 0 &&
                        fields[i].FieldDataType == in_FieldDataType)
                    {
                        return fields[i];
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                logUtil.WriteLine("exception when looking up field " + in_DisplayName + ": " + ex.Message);
                out_Successful = false;
                return null;
            }
        }
    }
}

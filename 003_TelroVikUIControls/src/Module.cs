/*
 * Holds one module's numeric id and name, serialized by XmlSerializer as the attributes Id and
 * Name.
 */
using System.Xml.Serialization;

namespace TelroVik.UI.Controls
{
	public class Module
	{
        private byte moduleId;
        private string moduleName;

		[XmlAttribute("Id")]
		public byte ModuleId
		{
            get { return moduleId; }
            set { moduleId = value; }
		}

		[XmlAttribute("Name")]
		public string ModuleName
		{
            get { return moduleName; }
            set { moduleName = value; }
		}
	}
}

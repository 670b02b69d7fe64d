/*
 * Describes client-support entries and single field edits parsed from text. The field constructor
 * maps an action token to Add or Set and resolves the type name with Type.GetType. It then asks
 * Factory.CreateByHandlerType for an instance of that type and deserializes the value text into it
 * through IConfigDeserializableFromTextItem.
 */
using System;
using Config;

namespace Backend {
    public class ClientSupportDef {
        public string Id;
        public string Data;
        public string StartMessage;
        public string EndMessage;
    }

    public struct ClientSupportFieldDescription {
        public string Path;
        public object Value;
        public Type Type;
        public ClientSupportFieldAction Action;

        public ClientSupportFieldDescription(string path, string value, string type, string action) {
            // "+" or "add" gives Add, and "=" or "set" gives Set; any other token, null included,
            // throws before the type is looked up.
            switch (action) {
                case "+":
                case "add":
                    this.Action = ClientSupportFieldAction.Add;
                    break;
                case "=":
                case "set":
                    this.Action = ClientSupportFieldAction.Set;
                    break;
                default:
                    throw new Exception("Wrong action: " + action);
            }

            this.Type = Type.GetType(type);
            if (this.Type == null) {
                throw new Exception("Wrong type: " + type);
            }

            this.Path = path;
            this.Value = Factory.CreateByHandlerType(this.Type);
            (this.Value as IConfigDeserializableFromTextItem).Deserialize(value);
        }
    }
}

/*
 * Loads one object by its upgrade code from a JSON file in a fixed folder, deserializes it and
 * runs the validator over it. When the object implements IValidatable, the validation results are
 * copied onto it. A missing file gives null rather than an exception.
 */
using RENLEREN.Core.Objects.Shared.Serialization;
using RENLEREN.Core.Objects.Shared.Validations;

namespace RENLEREN.Core.Objects.Shared
{
    /// <summary>
    /// Object definitions kept as "&lt;upgradeCode&gt;.json" files in one folder; each object read is
    /// validated, and the results are kept on the object when it is validatable.
    /// </summary>
    public class FileObjectStore<TObject> : IObjectStore<TObject> where TObject : class
    {
        private readonly string folder;
        private readonly IJsonSerializer<TObject> serializer;
        private readonly IValidator<TObject> validator;

        public FileObjectStore(string folder, IJsonSerializer<TObject> serializer, IValidator<TObject> validator)
        {
            Guard.Argument(folder, nameof(folder)).Against.NullOrWhiteSpace();
            Guard.Argument(serializer, nameof(serializer)).Against.Null();
            Guard.Argument(validator, nameof(validator)).Against.Null();

            this.folder = folder;
            this.serializer = serializer;
            this.validator = validator;
        }

        public TObject Get(UpgradeCode upgradeCode)
        {
            // For folder "defs" and code "ABC" the path is defs/ABC.json, with the platform's
            // separator; the code is used as the file name as it stands.
            var path = Path.Combine(folder, upgradeCode.Code + ".json");

            if (!File.Exists(path))
                return null;

            var obj = serializer.Deserialize(File.ReadAllText(path));
            var context = ValidationContext.Create(obj, false);

            validator.Validate(context);

            // Objects that are not IValidatable are still validated, but their results are
            // discarded along with the context.
            if (obj is IValidatable validatable)
            {
                foreach (var result in context.Results)
                    validatable.ValidationResults.Add(result);
            }

            return obj;
        }
    }
}

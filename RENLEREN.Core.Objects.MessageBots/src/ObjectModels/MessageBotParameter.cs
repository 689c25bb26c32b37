/*
 * Value object that declares one named, typed parameter a message bot accepts.
 */
using RENLEREN.Core.BuildingBlocks.Domain.Models;
using RENLEREN.Core.Objects.Shared;

namespace RENLEREN.Core.Objects.MessageBots.ObjectModels;

public class MessageBotParameter : ValueObject, IObjectParameter
{
    /// <summary>
    /// Leaves Name, Description and DataType at their default values.
    /// </summary>
    public MessageBotParameter()
    {
    }

    public MessageBotParameter(string name, string description, DataType dataType) : this()
    {
        Name = name;
        Description = description;
        DataType = dataType;
    }

    public string Name { get; set; }
    public string Description { get; set; }
    public DataType DataType { get; set; }

    public override string ToString()
    {
        // A description made only of whitespace counts as absent, so "  " falls back to Name.
        if (!string.IsNullOrWhiteSpace(Description))
        {
            return Description;
        }

        return Name;
    }

    protected override IEnumerable<object> GetAtomicValues()
    {
        yield return Name;
        yield return Description;
        yield return DataType;
    }
}

/*
 * A selectable value entry grouped by ValueType, with a Code and a Value; only Value is validated,
 * through PreDefinedValueMeta.
 */
using RenriNix.Desktop.ModelRepository.Validation;
using System;
using System.ComponentModel.DataAnnotations;

namespace RenriNix.Desktop.ModelRepository.Model
{
    [MetadataType(typeof(PreDefinedValueMeta))]
    public partial class PreDefinedValue : ValidatableBindableBase
    {
        public int Id { get; set; }
        public string ValueType { get; set; }
        public string Code { get; set; }
        public string Value { get; set; }
    }
}

/*
 * Adds data-annotation validation to Prism's BindableBase and reports the results through
 * INotifyDataErrorInfo. Each SetProperty that changes a value validates that one property, and
 * ValidateProperties checks every property carrying a validation attribute. Both store messages in
 * a lazily created Prism ErrorsContainer, which calls RaiseErrorsChanged whenever a property's
 * errors change, so ErrorsChanged fires for bound views.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using Prism.Mvvm;

namespace RenriNix.Desktop.ModelRepository.Validation
{
    public class ValidatableBindableBase : BindableBase, INotifyDataErrorInfo
    {
        /// <summary>
        /// Created on first use by either the ErrorsContainer property or ClearErrors, and both
        /// wire it to RaiseErrorsChanged.
        /// </summary>
        private ErrorsContainer<string> _errorsContainer;
        private static readonly HashSet<Type> MetadataProviderTypes = new HashSet<Type>();

        public IEnumerable GetErrors(string propertyName)
        {
            return ErrorsContainer.GetErrors(propertyName);
        }

        public void SetErrors<TProperty>(Expression<Func<TProperty>> propertyExpression, IEnumerable<string> errors)
        {
            ErrorsContainer.SetErrors(propertyExpression, errors);
        }

        public bool HasErrors => ErrorsContainer.HasErrors;

        public Dictionary<string, List<string>> GetAllErrors()
        {
            return ErrorsContainer.GetAllErrors();
        }

        /// <summary>
        /// The callback turns each change the container makes into an ErrorsChanged event raised by
        /// this object.
        /// </summary>
        protected ErrorsContainer<string> ErrorsContainer => _errorsContainer ?? (_errorsContainer =
                                                                 new ErrorsContainer<string>(pn => RaiseErrorsChanged(pn)));

        /// <summary>
        /// Builds the container the same way as the ErrorsContainer property when none exists yet,
        /// then removes the messages stored for propertyName.
        /// </summary>
        public void ClearErrors(string propertyName)
        {
            if (_errorsContainer == null)
            {
                _errorsContainer = new ErrorsContainer<string>(pn => RaiseErrorsChanged(pn));
            }

            _errorsContainer.ClearErrors(propertyName);
        }

        private void RaiseErrorsChanged(string propertyName)
        {
            OnErrorsChanged(new DataErrorsChangedEventArgs(propertyName));
        }

        protected virtual void OnErrorsChanged(DataErrorsChangedEventArgs e)
        {
            ErrorsChanged(this, e);
        }

        /// <summary>
        /// Validation runs only when the base call reports a changed value, so assigning the same
        /// value leaves current errors untouched, and an empty name skips validation instead of
        /// throwing.
        /// </summary>
        protected override bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            var result = base.SetProperty(ref storage, value, propertyName);
            if (result && !string.IsNullOrEmpty(propertyName))
            {
                ValidateProperty(propertyName);
            }

            return result;
        }

        /// <summary>
        /// Throws for a null or empty name, or when the concrete type has no runtime property of
        /// that name. Otherwise it overwrites that property's stored messages with the fresh list
        /// and returns the validator's verdict.
        /// </summary>
        public bool ValidateProperty(string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName))
            {
                throw new ArgumentNullException(nameof(propertyName));
            }

            var propertyInfo = GetType().GetRuntimeProperty(propertyName);

            if (propertyInfo == null)
            {
                throw new ArgumentException("Invalid property name", propertyName);
            }

            var propertyErrors = new List<string>();
            var isValid = TryValidateProperty(propertyInfo, propertyErrors);

            ErrorsContainer.SetErrors(propertyInfo.Name, propertyErrors);

            return isValid;
        }

        public bool ValidateProperties()
        {
            // Registering this provider, once per type, makes attributes declared on a MetadataType
            // companion class visible to TypeDescriptor as if declared here.
            if (MetadataProviderTypes.Add(GetType()))
                TypeDescriptor.AddProvider(new AssociatedMetadataTypeTypeDescriptionProvider(GetType()), GetType());
            // Only attributes whose immediate base class is ValidationAttribute select a property
            // here, so an attribute derived from another ValidationAttribute subclass does not.
            var propertiesToValidate = TypeDescriptor.GetProperties(this)
                                                     .Cast<PropertyDescriptor>()
                                                     .Where(s => s.Attributes.Cast<Attribute>()
                                                                  .Any(a => a.GetType().BaseType ==
                                                                            typeof(ValidationAttribute)));

            // Matching by name maps the selected descriptors back to PropertyInfo objects, which
            // TryValidateProperty needs to read values; each match has its stored errors replaced,
            // so one now valid is cleared.
            foreach (var pi in GetType().GetRuntimeProperties().Where(c =>
                                                                          propertiesToValidate
                                                                              .Select(s => s.Name).Contains(c.Name)))
            {
                var propertyErrors = new List<string>();
                TryValidateProperty(pi, propertyErrors);

                ErrorsContainer.SetErrors(pi.Name, propertyErrors);

            }

            // Returns true when any property still has errors, including errors set earlier
            // through SetErrors on properties not validated here.
            return ErrorsContainer.HasErrors;
        }

        private bool TryValidateProperty(PropertyInfo propertyInfo, List<string> propertyErrors)
        {
            var results = new List<ValidationResult>();
            // MemberName tells Validator whose attributes to check against the value read by
            // reflection, and each failing attribute adds one message.
            var context = new ValidationContext(this) { MemberName = propertyInfo.Name };
            var isValid = Validator.TryValidateProperty(propertyInfo.GetValue(this), context, results);

            if (results.Any())
            {
                propertyErrors.AddRange(results.Select(c => c.ErrorMessage));
            }

            return isValid;
        }

        /// <summary>
        /// The empty delegate keeps the event non-null, so OnErrorsChanged can invoke it without a
        /// null check.
        /// </summary>
        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged = delegate { };
    }
}

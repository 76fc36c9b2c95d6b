// Stand-in for Prism's ErrorsContainer<T> (Prism is not served here); written from this program's calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Prism.Mvvm
{
    /// <summary>
    /// Keeps the validation errors of each property and reports every change through the callback.
    /// </summary>
    public class ErrorsContainer<T>
    {
        private readonly Action<string> _raiseErrorsChanged;
        private readonly Dictionary<string, List<T>> _validationResults = new Dictionary<string, List<T>>();

        public ErrorsContainer(Action<string> raiseErrorsChanged)
        {
            _raiseErrorsChanged = raiseErrorsChanged ?? throw new ArgumentNullException(nameof(raiseErrorsChanged));
        }

        public bool HasErrors => _validationResults.Count != 0;

        public IEnumerable<T> GetErrors(string propertyName)
        {
            var key = propertyName ?? string.Empty;
            return _validationResults.TryGetValue(key, out var errors) ? errors : Enumerable.Empty<T>();
        }

        public Dictionary<string, List<T>> GetAllErrors()
        {
            return _validationResults;
        }

        public void ClearErrors(string propertyName)
        {
            SetErrors(propertyName, new List<T>());
        }

        public void SetErrors<TProperty>(Expression<Func<TProperty>> propertyExpression, IEnumerable<T> propertyErrors)
        {
            SetErrors(PropertySupport.ExtractPropertyName(propertyExpression), propertyErrors);
        }

        public void SetErrors(string propertyName, IEnumerable<T> newValidationResults)
        {
            var key = propertyName ?? string.Empty;
            var hadErrors = _validationResults.ContainsKey(key);
            var hasErrors = newValidationResults != null && newValidationResults.Any();

            if (hasErrors)
            {
                _validationResults[key] = newValidationResults.ToList();
                _raiseErrorsChanged(key);
            }
            else if (hadErrors)
            {
                _validationResults.Remove(key);
                _raiseErrorsChanged(key);
            }
        }
    }
}

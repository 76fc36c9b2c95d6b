/*
 * Checks the validation of the project, canal and observation forms, and the round trip of the
 * on-screen item list through its string converter. ValidateProperties returns true when it finds
 * errors and false when there are none. GetAllErrors maps each failing property to its messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenriNix.Desktop.ModelRepository.Model;
using RenriNix.Desktop.ModelRepository.Settings;
using Xunit;

namespace RenriNix.Desktop.Tests
{
    public class ValidationTests
    {
        [Fact]
        public void ProjectFormReportsEachBrokenRuleWithItsMessage()
        {
            // Name and CityId are left unset and the 2013 date is refused, while Neighborhood and
            // DistrictId pass, so exactly three properties fail.
            var project = new Project { Date = new DateTime(2013, 5, 1), Neighborhood = "Merkez", DistrictId = 3 };

            Assert.True(project.ValidateProperties());
            Assert.True(project.HasErrors);
            var errors = project.GetAllErrors();
            Assert.Equal(new[] { "CityId", "Date", "Name" }, errors.Keys.OrderBy(k => k).ToArray());
            // The messages are compared character for character with the stored texts.
            Assert.Equal("Proje adýný giriniz.", errors["Name"].Single());
            Assert.Equal("Þehir seçiniz.", errors["CityId"].Single());
            Assert.Equal("Geçerli bir tarih giriniz.", errors["Date"].Single());
            Assert.Equal(new[] { "Proje adýný giriniz." }, project.GetErrors("Name").Cast<string>());

            // ClearErrors removes one property's errors only, so the other two still keep
            // HasErrors true.
            project.ClearErrors("Name");
            Assert.Empty(project.GetErrors("Name").Cast<string>());
            Assert.True(project.HasErrors);
        }

        [Fact]
        public void FilledFormsHaveNoErrors()
        {
            var project = new Project { Name = "P", CityId = 34, DistrictId = 1, Date = new DateTime(2020, 1, 1), Neighborhood = "Kadıköy" };
            var canal = new Canal
            {
                Date = new DateTime(2020, 1, 1), EntryFlue = "B1", ExitFlue = "B2", Street = "S", FlowDirection = "F",
                DuctDiameter = "300", DuctType = "PVC", ImagingReason = "R", ControlType = "K", Weather = "W", DuctProtection = "P"
            };

            Assert.False(project.ValidateProperties());
            Assert.False(canal.ValidateProperties());
            // An observation needs only a Description to pass.
            Assert.False(new CanalDetail { Description = "Çatlak" }.ValidateProperties());
        }

        [Fact]
        public void ObservationWithoutCommentIsRejectedAndNoErrorsLeftAfterFix()
        {
            var detail = new CanalDetail();
            Assert.True(detail.ValidateProperties());
            Assert.Equal("Yorum giriniz.", detail.GetAllErrors()["Description"].Single());

            var changed = new List<string>();
            // ErrorsChanged must fire exactly once, for Description, when the fixed value is
            // validated again.
            detail.ErrorsChanged += (s, e) => changed.Add(e.PropertyName);
            detail.Description = "Kök";
            Assert.False(detail.ValidateProperties());
            Assert.False(detail.HasErrors);
            Assert.Equal(new[] { "Description" }, changed);
        }

        [Fact]
        public void OsdItemListSurvivesTheSettingConverter()
        {
            var converter = new OsdItemListTypeConverter();
            var items = new List<OsdItem>
            {
                new OsdItem { Key = "Date", LeftPosition = 10, TopPosition = 20, IsEnabled = true, DisplayName = "Tarih", PreviewText = "01.01.2020" },
                new OsdItem { Key = "Position", LeftPosition = 5, TopPosition = 40, IsFixed = true }
            };

            // The two items differ in their set flags and fields, so reading them back shows each
            // value survived the string form.
            var text = (string)converter.ConvertTo(null, null, items, typeof(string));
            var back = (List<OsdItem>)converter.ConvertFrom(null, null, text);

            Assert.Equal(2, back.Count);
            Assert.Equal("Date", back[0].Key);
            Assert.Equal(20, back[0].TopPosition);
            Assert.True(back[0].IsEnabled);
            Assert.True(back[1].IsFixed);
            // Text that cannot be read as a list gives null instead of throwing. So does the text
            // that ConvertTo writes for a value that is not a list.
            Assert.Null(converter.ConvertFrom(null, null, "<not a list"));
            Assert.Null(converter.ConvertFrom(null, null, converter.ConvertTo(null, null, "not a list", typeof(string))));
        }
    }
}

/*
 * Builds the identity form page in code and binds its fields to the page's binding context. The
 * first and last name entries and a hidden birth-date entry each attach validators to one
 * validation group, identity_form, which sits on the root layout. The save button starts disabled,
 * and a trigger enables it only while that group reports valid and Address is not blank. The
 * address appears either as a street and city summary with a modify button or as an entry,
 * depending on whether Address is blank.
 */
using MobileTicket.Forms.Behaviors;
using MobileTicket.Forms.Localisation;
using MobileTicket.Forms.Validators;
using Xamarin.Forms;

namespace MobileTicket.Forms.Content.Views.UserAccount.ResidentRequest
{
    public partial class IdentityFormView : ContentPage
    {
        /// <summary>
        /// Created first in InitializeComponent, because CreateRequiredEntry reads it when it
        /// attaches each validator.
        /// </summary>
        private ValidationGroupBehavior identity_form;
        private Entry FirstName, LastName, BirthDateDay, BirthDateMonth, BirthDateYear;

        private void InitializeComponent()
        {
            identity_form = new ValidationGroupBehavior();

            var formLayout = new StackLayout
            {
                Margin = new Thickness(15, 15, 15, 0),
                VerticalOptions = LayoutOptions.Fill
            };
            formLayout.Behaviors.Add(identity_form);

            var introductionLabel = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = "Merci de renseigner ou vérifier vos informations d'identité"
            };
            formLayout.Children.Add(introductionLabel);

            var fieldsLayout = new StackLayout
            {
                Margin = new Thickness(10),
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            FirstName = CreateRequiredEntry("FirstName", "IDENTITYFORMVIEW_FIRSTNAME");
            FirstName.StyleId = "FirstName";
            fieldsLayout.Children.Add(FirstName);

            LastName = CreateRequiredEntry("Name", "IDENTITYFORMVIEW_NAME");
            LastName.StyleId = "LastName";
            fieldsLayout.Children.Add(LastName);

            var birthDateLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };
            var birthDateLabel = new Label
            {
                Text = Translate("IDENTITYFORMVIEW_BIRTHDATE"),
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.Gray,
                Margin = new Thickness(5, 0, 0, 0)
            };
            birthDateLayout.Children.Add(birthDateLabel);

            BirthDateDay = CreateBirthDatePartEntry("BirthDateDay", "IDENTITYFORMVIEW_DAY", 2);
            BirthDateDay.StyleId = "BirthDateDay";
            birthDateLayout.Children.Add(BirthDateDay);

            BirthDateMonth = CreateBirthDatePartEntry("BirthDateMonth", "IDENTITYFORMVIEW_MONTH", 2);
            BirthDateMonth.StyleId = "BirthDateMonth";
            birthDateLayout.Children.Add(BirthDateMonth);

            BirthDateYear = CreateBirthDatePartEntry("BirthDateYear", "IDENTITYFORMVIEW_YEAR", 4);
            BirthDateYear.StyleId = "BirthDateYear";
            birthDateLayout.Children.Add(BirthDateYear);

            fieldsLayout.Children.Add(birthDateLayout);

            var birthDateEntry = new Entry
            {
                Keyboard = Keyboard.Numeric,
                Style = (Style)FindStaticResource("DefaultFont"),
                Placeholder = "01/01/2000",
                IsVisible = false
            };
            birthDateEntry.SetBinding(Entry.TextProperty, "BirthDate");
            birthDateEntry.SetBinding(VisualElement.IsEnabledProperty, CreateNotProcessingBinding());
            birthDateEntry.TextChanged += BirthDate_TextChanged;
            var birthDateValidation = new ValidationBehavior
            {
                Group = identity_form,
                PropertyName = "Text"
            };
            birthDateValidation.Validators.Add(new RequiredValidator
            {
                Message = Translate("IDENTITYFORMVIEW_FORM_REQUIRED")
            });
            birthDateValidation.Validators.Add(new BirthDateFormatValidator
            {
                Message = Translate("IDENTITYFORMVIEW_FORM_INVALIDFORMAT")
            });
            birthDateEntry.Behaviors.Add(birthDateValidation);
            fieldsLayout.Children.Add(birthDateEntry);

            var addressGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(3, 0, 0, 0)
            };
            addressGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("Address",
                converter: (IValueConverter)FindStaticResource("StringNullOrWhiteSpaceToFalseConverter")));
            addressGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            addressGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            addressGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            addressGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var streetLabel = new Label
            {
                Margin = new Thickness(0, 3, 0, 0)
            };
            Grid.SetColumn(streetLabel, 0);
            Grid.SetRow(streetLabel, 0);
            streetLabel.SetBinding(Label.TextProperty, "Address.HouseAndStreet");
            streetLabel.SetDynamicResource(VisualElement.StyleProperty, "ListItemTextStyle");
            addressGrid.Children.Add(streetLabel);

            var cityLabel = new Label
            {
                TextColor = Color.DarkGray
            };
            Grid.SetRow(cityLabel, 1);
            cityLabel.SetBinding(Label.TextProperty, "Address.PostcodeAndCity");
            cityLabel.SetDynamicResource(VisualElement.StyleProperty, "ListItemDetailTextStyle");
            addressGrid.Children.Add(cityLabel);

            var modifyButton = new Button
            {
                Text = Translate("IDENTITYFORMVIEW_MODIFY"),
                VerticalOptions = LayoutOptions.Center,
                Style = (Style)FindStaticResource("MapButtonOutlined")
            };
            Grid.SetColumn(modifyButton, 1);
            Grid.SetRowSpan(modifyButton, 2);
            modifyButton.Clicked += EntryAddressButton_Clicked;
            addressGrid.Children.Add(modifyButton);

            fieldsLayout.Children.Add(addressGrid);

            var addressEntryGrid = new Grid();
            addressEntryGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            addressEntryGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var addressEntry = new Entry
            {
                ReturnType = ReturnType.Next,
                Style = (Style)FindStaticResource("DefaultFont"),
                Placeholder = Translate("IDENTITYFORMVIEW_ADDRESS"),
                IsEnabled = true
            };
            Grid.SetColumn(addressEntry, 0);
            Grid.SetColumnSpan(addressEntry, 2);
            addressEntry.SetBinding(Entry.TextProperty, "Address");
            addressEntry.SetBinding(VisualElement.IsVisibleProperty, new Binding("Address",
                converter: (IValueConverter)FindStaticResource("StringNullOrWhiteSpaceToTrueConverter")));
            addressEntry.Focused += EntryAddress_Focused;
            addressEntryGrid.Children.Add(addressEntry);

            fieldsLayout.Children.Add(addressEntryGrid);

            var emailLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Margin = new Thickness(5, 0, 0, 0)
            };
            var emailTitleLabel = new Label
            {
                Text = Translate("USERACCOUNTDATAVIEW_CUSTOMERMAIL_TITLE"),
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.Gray
            };
            emailLayout.Children.Add(emailTitleLabel);

            var emailLabel = new Label
            {
                Style = (Style)FindStaticResource("DefaultFont")
            };
            emailLabel.SetBinding(Label.TextProperty, "Email");
            emailLayout.Children.Add(emailLabel);

            fieldsLayout.Children.Add(emailLayout);
            formLayout.Children.Add(fieldsLayout);

            var buttonLayout = new StackLayout
            {
                Margin = new Thickness(0, 15, 0, 15),
                VerticalOptions = LayoutOptions.EndAndExpand
            };
            var saveButton = new Button
            {
                Style = (Style)FindStaticResource("DefaultButton"),
                Text = Translate("IDENTITYFORMVIEW_SAVE"),
                IsEnabled = false
            };
            saveButton.Clicked += SaveButton_Clicked;

            var saveTrigger = new MultiTrigger(typeof(Button));
            saveTrigger.Conditions.Add(new BindingCondition
            {
                Binding = new Binding("IsValid", source: identity_form),
                Value = "True"
            });
            saveTrigger.Conditions.Add(new BindingCondition
            {
                Binding = new Binding("Address",
                    converter: (IValueConverter)FindStaticResource("StringNullOrWhiteSpaceToFalseConverter")),
                Value = "True"
            });
            saveTrigger.Setters.Add(new Setter
            {
                Property = VisualElement.IsEnabledProperty,
                Value = true
            });
            saveButton.Triggers.Add(saveTrigger);

            buttonLayout.Children.Add(saveButton);
            formLayout.Children.Add(buttonLayout);

            Content = new ScrollView
            {
                Content = formLayout
            };
        }

        private Entry CreateRequiredEntry(string textPath, string placeholderKey)
        {
            var entry = new Entry
            {
                Keyboard = Keyboard.Text,
                ReturnType = ReturnType.Next,
                Style = (Style)FindStaticResource("DefaultFont"),
                Placeholder = Translate(placeholderKey)
            };
            entry.SetBinding(Entry.TextProperty, textPath);
            entry.SetBinding(VisualElement.IsEnabledProperty, CreateNotProcessingBinding());

            // Group is read here, so identity_form must already be assigned before any call.
            var validation = new ValidationBehavior
            {
                Group = identity_form,
                PropertyName = "Text"
            };
            validation.Validators.Add(new RequiredValidator
            {
                Message = Translate("IDENTITYFORMVIEW_FORM_REQUIRED")
            });
            entry.Behaviors.Add(validation);
            return entry;
        }

        private Entry CreateBirthDatePartEntry(string textPath, string placeholderKey, int maxLength)
        {
            var entry = new Entry
            {
                Keyboard = Keyboard.Numeric,
                ReturnType = ReturnType.Next,
                Style = (Style)FindStaticResource("DefaultFont"),
                Placeholder = Translate(placeholderKey)
            };
            entry.SetBinding(Entry.TextProperty, textPath);
            entry.SetBinding(VisualElement.IsEnabledProperty, CreateNotProcessingBinding());
            // MaxLength is 2 for the day and month and 4 for the year. This entry gets no
            // ValidationBehavior, so it is not part of identity_form.
            entry.Behaviors.Add(new EntryLengthValidatorBehavior
            {
                MaxLength = maxLength
            });
            return entry;
        }

        private static Binding CreateNotProcessingBinding()
        {
            // Through ReverseBooleanConverter, an entry using this binding takes IsEnabled as the
            // opposite of IsProcessing.
            return new Binding("IsProcessing",
                converter: (IValueConverter)FindStaticResource("ReverseBooleanConverter"));
        }

        private static object FindStaticResource(string key)
        {
            // Looks in the merged dictionaries too; a missing key throws, so every key used here
            // must exist in the application resources.
            return Application.Current.Resources.TryGetValue(key, out var value) ? value : throw new System.Collections.Generic.KeyNotFoundException(key);
        }

        private static string Translate(string key)
        {
            // The markup extension is called with a null service provider, and its result is cast
            // to the translated string.
            return (string)new TranslateExtension { Text = key }.ProvideValue(null);
        }
    }
}

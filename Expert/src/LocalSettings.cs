/*
 * Keeps the user's connection and display settings in one shared object whose public properties
 * are mirrored into the user-scoped application settings store. The constructor reflects over the
 * properties, registers each one as a setting at runtime, loads its stored value and decrypts the
 * password. After that, every setter that changes a value calls NotifyPropertyChanged, which
 * writes that property back (encrypting the password) and saves the store. ConnectionString is
 * derived from the other values and is never stored. Other code reaches the object only through
 * Instance.
 */
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Configuration;
using System.Reflection;
using Expert.Forms;
using Expert.Utils;
using NLog;
using NLog.Config;
using NLog.Targets;
using ContentAlignment = System.Drawing.ContentAlignment;
using System;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Expert.Forms.Utils;
using Velopack.Exceptions;
using DevExpress.Utils;
using DevExpress.XtraSplashScreen;
using System.Drawing;
using ExpertModels;
using Microsoft.Data.SqlClient;
using Dommel;
using Expert.Services;
using Z.Dapper.Plus;

namespace Expert
{
    public class LocalSettings : INotifyPropertyChanged
    {
        private static LocalSettings _instance;
        private string _name;
        private string _login;
        private string _password;
        private string _host;
        private int _port;
        private bool _remember;
        private string _pathToFiles;
        private bool _showCreated;
        private bool _showCreatedBy;
        private bool _showSmallIcons;
        private UiZoom _zoom;

        /// <summary>
        /// The first call runs the constructor, which loads every stored value; later calls return
        /// the same object.
        /// </summary>
        public static LocalSettings Instance() => _instance ?? (_instance = new LocalSettings());

        private LocalSettings()
        {
            var members = GetType()
                .GetProperties(BindingFlags.Instance | BindingFlags.Public);

            foreach (var member in members)
            {
                // ConnectionString has no stored value of its own; it is built from Host, Port,
                // Name, Login and Password.
                if (member.Name == nameof(ConnectionString)) 
                    continue;
                
                // The property is registered first because the settings indexer below only knows
                // settings that have been added.
                AddProperty(member.Name, member.PropertyType, string.Empty);
                if (member.Name == nameof(Password))
                {
                    var password = Convert.ToString(Settings.Default[member.Name]);
                    // Assigning through the property setter rather than the field also runs
                    // NotifyPropertyChanged, which writes the value back and saves whenever it
                    // differs from the field.
                    member.SetValue(this, password.Decrypt());
                }
                else
                {
                    member.SetValue(this,
                        Convert.ChangeType(Settings.Default[member.Name], member.PropertyType));
                }
            }

            // This runs after the loop so the stored Remember flag is known. When the loaded
            // password is not already empty, clearing it through the setter also overwrites the
            // stored copy and saves.
            if (!Remember)
                Password = string.Empty;
        }

        /// <summary>
        /// Builds a runtime setting definition of the given type with an empty default, scoped to
        /// the user and served by the local file provider, then adds it to Settings.Default.
        /// </summary>
        private void AddProperty(string name, Type type, object value)
        {
            var p = new SettingsProperty(name)
            {
                DefaultValue = value,
                IsReadOnly = false,
                PropertyType = type,
                Provider = Settings.Default.Providers["LocalFileSettingsProvider"]
            };
            p.Attributes.Add(typeof(UserScopedSettingAttribute), new UserScopedSettingAttribute());
            Settings.Default.Properties.Add(p);
            // Mono's provider also loads values the file holds for settings not registered yet.
            if (Settings.Default.PropertyValues[name] == null)
                Settings.Default.PropertyValues.Add(new SettingsPropertyValue(p));
            // Reload makes the store read the file again, so the newly registered setting gets the
            // value saved in an earlier run instead of the default.
            Settings.Default.Reload();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// PropertyChanged is raised before anything is persisted, so listeners have already been
        /// notified if saving throws.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            if (string.IsNullOrWhiteSpace(propertyName) || propertyName == nameof(ConnectionString)) 
                return;
            // The property is looked up by the caller's member name, which CallerMemberName fills
            // in from the setter; for example, a change to Port stores the int under the setting
            // named Port.
            var member = GetType().GetProperty(propertyName);
            if (member != null)
            {
                if (propertyName == nameof(Password))
                {
                    var passwordEncrypted = Convert.ToString(member.GetValue(this));
                    // Only Password is transformed on its way to the store, matching the Decrypt
                    // applied when the constructor loads it.
                    Settings.Default[propertyName] = passwordEncrypted.Encrypt();
                }
                else
                {
                    Settings.Default[propertyName] = member.GetValue(this);
                }
            }

            // Save runs for every change that gets this far, so each individual setter call writes
            // the settings file.
            Settings.Default.Save();
        }

        [Display(AutoGenerateField = false)] 
        public string ConnectionString 
        {
            get => $"Server={Host},{Port};Database={Name};User Id={Login};password={Password};" +
                   $"MultipleActiveResultSets=true;TrustServerCertificate=True";
            private set {}
        }

        /// <summary>
        /// Every setter below follows the same pattern: an equal value returns early with no event
        /// and no save; otherwise the field is updated and NotifyPropertyChanged persists it under
        /// the property's own name.
        /// </summary>
        [Display(GroupName = "{Tabs}/База данных", Name = "Имя")] public string Name
        {
            get => _name;
            set
            {
                if (value == _name) return;
                _name = value;
                NotifyPropertyChanged();
            }
        }

        [Display(Name = "Пользователь")] public string Login
        {
            get => _login;
            set
            {
                if (value == _login) return;
                _login = value;
                NotifyPropertyChanged();
            }
        }

        [Display(Name = "Пароль")] [DataType(DataType.Password)] public string Password
        {
            get => _password;
            set
            {
                if (value == _password) return;
                _password = value;
                NotifyPropertyChanged();
            }
        }

        [Display(Name = "Запомнить")] public bool Remember
        {
            get => _remember;
            set
            {
                if (value == _remember) return;
                _remember = value;
                NotifyPropertyChanged();
            }
        }

        [Display(GroupName = "{Tabs}/База данных", Name = "Адрес")] public string Host
        {
            get => _host;
            set
            {
                if (value == _host) return;
                _host = value;
                NotifyPropertyChanged();
            }
        }

        [Display(GroupName = "{Tabs}/База данных", Name = "Порт")] public int Port
        {
            get => _port;
            set
            {
                if (value == _port) return;
                _port = value;
                NotifyPropertyChanged();
            }
        }

        [Display(GroupName = "{Tabs}/Файлы", Name = "Путь к файлам")]
        public string PathToFiles
        {
            get => _pathToFiles;
            set
            {
                if (value == _pathToFiles) return;
                _pathToFiles = value;
                NotifyPropertyChanged();
            }
        }

        [Display(GroupName = "{Tabs}/Прочее", Name = "Отображать дату создания в списках")]
        public bool ShowCreated
        {
            get => _showCreated;
            set
            {
                if (value == _showCreated) return;
                _showCreated = value;
                NotifyPropertyChanged();
            }
        }
        
        [Display(GroupName = "{Tabs}/Прочее", Name = "Отображать ответственного в списках")]
        public bool ShowCreatedBy
        {
            get => _showCreatedBy;
            set
            {
                if (value == _showCreatedBy) return;
                _showCreatedBy = value;
                NotifyPropertyChanged();
            }
        }
        
        [Display(GroupName = "{Tabs}/Прочее", Name = "Использовать маленькие иконки в инструментах")]
        public bool ShowSmallIcons
        {
            get => _showSmallIcons;
            set
            {
                if (value == _showSmallIcons) return;
                _showSmallIcons = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Read only at startup, where Program.Main scales the default font from it, so a change
        /// takes effect after a restart.
        /// </summary>
        [Display(GroupName = "{Tabs}/Прочее", Name = "Масштаб (требуется перезапуск)")]
        public UiZoom Zoom
        {
            get => _zoom;
            set
            {
                if (value == _zoom) return;
                _zoom = value;
                NotifyPropertyChanged();
            }
        }
    }
}

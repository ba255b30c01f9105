namespace Resto.Front.Api.AlmeRex.Properties {
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.13.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string session {
            get {
                return ((string)(this["session"]));
            }
            set {
                this["session"] = value;
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("BYN")]
        public string currency {
            get {
                return ((string)(this["currency"]));
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool rest {
            get {
                return ((bool)(this["rest"]));
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool print_on_iiko_receipt_printer {
            get {
                return ((bool)(this["print_on_iiko_receipt_printer"]));
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<ArrayOfString xmlns:xsd=\"http://www.w3." +
            "org/2001/XMLSchema\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\r\n  <strin" +
            "g>AVQFR_INVALID_COMMAND = \'подана команда с неизвестным кодом или нарушен порядок " +
            "подачи команд\'</string>\r\n  <string>AVQFR_UNSUPPORTED_VERSION = \'версия протокола вза" +
            "имодействия с устройством не поддерживается\'</string>\r\n  <string>AVQFR_ACCESS_DENIE" +
            "D = \'неверно указана роль при авторизации (отличная от PIN, PUK или REG)\'</string>\r" +
            "\n  <string>AVQFR_BAD_SERIAL_NUMBER = \'неверно задан серийный номер устиойства\'</string" +
            ">\r\n  <string>AVQFR_BAD_DEVICE_MODE = \'команда не может быть выполнена в текущем режиме " +
            "устройства\'</string>\r\n  <string>AVQFR_INTERNAL_ERROR = \'внутренняя ошибка (возможная " +
            "причина - аппаратный сбой)\'</string>\r\n  <string>AVQFR_TIMEOUT = \'превышено время ожи" +
            "дания ответа при синхронизации времени\'</string>\r\n  <string>AVQFR_BAD_FW_UPGRADE_KEY " +
            "= \'отсутствует ключ обновления прошивки или его целостность нарушена\'</string>\r\n  <" +
            "string>AVQFR_NOT_MOUNTED = \'файловая система на смонтирована (внутренняя ошибка, устрой" +
            "ство неисправно)\'</string>\r\n  <string>AVQFR_NOT_FORMATTED = \'носитель на отформатиров" +
            "ан (внутренняя ошибка, устройство неисправно)\'</string>\r\n  <string>AVQFR_INSUFFICIENT" +
            "_SPACE = \'недостаточно места для записи данных\'</string>\r\n  <string>AVQFR_FILE_IS_TOO" +
            "_BIG = \'превышен размер файла (внутренняя ошибка, устройство неисправно)\'</string>\r\n  " +
            "<string>AVQFR_FILE_NOT_EXIST = \'файл не найден, необходимые данные отсутствуют\'</string>" +
            "\r\n  <string>AVQFR_FILE_ALREADY_EXISTS = \'файл уже имеется (внутренняя ошибка, устройст" +
            "во неисправно)\'</string>\r\n  <string>AVQFR_INVALID_OFFSET = \'неверное смещение (внутрен" +
            "няя ошибка, устройство неисправно)\'</string>\r\n  <string>AVQFR_PROGRAM_ERROR = \'ошибка " +
            "записи во флеш-память (внутренняя ошибка, устройство неисправно)\'</string>\r\n  <string" +
            ">AVQFR_BAD_ADDRESS = \'неверно задан адрес блока памяти (внутренняя ошибка, устройство не" +
            "исправно)\'</string>\r\n  <string>AVQFR_ERASE_ERROR = \'ошибка стирания флеш-памяти (внутре" +
            "нняя ошибка, устройство неисправно)\'</string>\r\n  <string>AVQFR_NO_CIPHER_CALLBACKS = \'" +
            "функции шифрования файловой системы недоступны (внутренняя ошибка, устройство неисправно" +
            ")\'</string>\r\n  <string>AVQFR_MAC_NOT_FOUND = \'у файла отсутствует имитовставка (внутре" +
            "нняя ошибка, устройство неисправно)\'</string>\r\n  <string>AVQFR_NOT_ACTUAL_KEY = \'срок" +
            " действия ключа не наступил или истек\'</string>\r\n  <string>AVQFR_BAD_SIGN = \'подпись" +
            " не верна\'</string>\r\n  <string>AVQFR_INCORRECT_PARAM_SIZE = \'неверный размер параметра (" +
            "один из параметров команды имеет неверную длину)\'</string>\r\n  <string>AVQFR_BAD_SYNC_R" +
            "EQUEST_ID = \'неверный идентификатор запроса синхронизации времени\'</string>\r\n  <string" +
            ">AVQFR_BAD_FILE_INDEX = \'недопустимое имя файла (внутренняя ошибка, устройство неисправно" +
            ")\'</string>\r\n  <string>AVQFR_NO_DATA = \'запрашиваемые данные отсутствуют (попытка получ" +
            "ить внутренний или отсутствующий документ)\'</string>\r\n  <string>AVQFR_INTEGRITY_ERROR" +
            " = \'нарушение целостности данных, хранящихся в устройстве (устройство неисправно)\'</str" +
            "ing>\r\n  <string>AVQFR_PRNG_NOT_INITIALIZED = \'генератор СЧП не инициализирован, инициали" +
            "зация устройства не завершена\'</string>\r\n  <string>AVQFR_BAD_SIGN_CTR = \'неверное значе" +
            "ние счетчика подписей\'</string>\r\n  <string>AVQFR_BAD_STATUS_CODE = \'неверное значение к" +
            "ода завершения обработки запроса сервером\'</string>\r\n  <string>AVQFR_INVALID_MODE = \'не" +
            "верно задан режим алгоритма (внутренняя ошибка, устройство неисправно)\'</string>\r\n  <s" +
            "tring>AVQFR_INCORRECT_PARAM = \'один из переданных параметров имеет недопустимое значение\'" +
            "</string>\r\n  <string>AVQFR_SELF_TEST_FAILURE = \'ошибка самотестирования (устройство неиспра" +
            "вно)\'</string>\r\n  <string>AVQFR_SHIFT_IDLE_TIMEOUT = \'превышено время бездействия, требуется" +
            " синхронизация времени\'</string>\r\n  <string>AVQFR_BAD_KEY_AUTH_DATA = \'неверные данные для а" +
            "вторизации сессии (неверное значение PIN, PUK или REG)\'</string>\r\n  <string>AVQFR_INVALID_A" +
            "TTR_ID = \'неверный идентификатор атрибута устройства (атрибут, не поддерживается устройством)\'</" +
            "string>\r\n  <string>AVQFR_BAD_KEY_TOKEN = \'токен ключа сформирован некорректно\'</string>\r\n  <strin" +
            "g>AVQFR_FILE_BACKUP_ERROR = \'ошибка дублирования файла (внутренняя ошибка, устройство неиспра" +
            "вно)\'</string>\r\n  <string>AVQFR_BAD_KEY_ID = \'идентификатор ключа отсутствует или имеет неверный ра" +
            "змер\'</string>\r\n  <string>AVQFR_BAD_KEY = \'ключ отсутствует, имеет неверный размер или неверный фо" +
            "рмат набора ключей\'</string>\r\n  <string>AVQFR_ASN1_PARSE_ERROR = \'невозможно разобрать ASN1-структуру" +
            " (нарушена структура сертификата или ответа сервера)\'</string>\r\n  <string>AVQFR_INCORRECT_DATA_SIZE" +
            " = \'неверный общий размер данных команды (передана команда неподдерживаемой длины)\'</string>\r\n  <s" +
            "tring>AVQFR_SESSIONS_LIMIT_EXCEEDED = \'слишком много одновременно открытых сессий\'</string>\r\n  <strin" +
            "g>AVQFR_INVALID_SESSION_ID = \'неверный идентификатор сессии\'</string>\r\n  <string>AVQFR_SHIFT_IS_PENDI" +
            "NG = \'необходимо закрыть смену\'</string>\r\n  <string>AVQFR_RECEIPT_IS_PENDING = \'в устройстве присут" +
            "ствуют кассовые документы, которые необходимо передать на сервер\'</string>\r\n  <string>AVQFR_RECEIPT_SU" +
            "M_OVERFLOW = \'переполнение счетчиков, необходимо закрыть смену\'</string>\r\n  <string>AVQFR_RECEIPT_NEGAT" +
            "IVE_VALUE = \'задано отрицательное значение суммы\'</string>\r\n  <string>AVQFR_NEGATIVE_SHIFT_BALANCE = " +
            "\'получен отрицательный сменный баланс\'</string>\r\n  <string>AVQFR_SESSION_ALREADY_AUTHORIZED = \'сессия уже а" +
            "вторизована (попытка повторной авторизации уже авторизованной сессии)\'</string>\r\n  <string>AVQFR_SESSION" +
            "_NOT_AUTHORIZED = \'сессия не авторизована (команда требует обязательной авторизации)\'</string>\r\n  <stri" +
            "ng>AVQFR_SESSION_EXISTS = \'имеется открытая сессия (выполнение команды возможно только в монопольном режи" +
            "ме)\'</string>\r\n  <string>AVQFR_SHIFT_IS_OPENED = \'смена открыта (команда возможна только при закрытой" +
            " смене)\'</string>\r\n  <string>AVQFR_SHIFT_IS_CLOSED = \'смена закрыта (команда возможна только при открытой" +
            " смене)\'</string>\r\n  <string>AVQFR_BAD_DATE_TIME = \'неверный формат или значение даты или времени (о" +
            "перация выполняется \"задним\" числом)\'</string>\r\n  <string>AVQFR_BAD_CASH_REG_NUMBER = \'неверный н" +
            "омер кассового аппарата (номер КСА в СККО)\'</string>\r\n  <string>AVQFR_BAD_CURRENCY_NAME = \'неверное " +
            "наименование кода валюты\'</string>\r\n  <string>AVQFR_BAD_RECEIPT_TYPE = \'неверный тип кассового документ" +
            "а\'</string>\r\n  <string>AVQFR_BAD_RECEIPT_NUMBER = \'номер кассового документа отличается от значения вну" +
            "тренего счетчика кассовых документов\'</string>\r\n  <string>AVQFR_BAD_RECEIPT_COST = \'рассогласование по" +
            " полю \"Итого общая стоимость\"\'</string>\r\n  <string>AVQFR_BAD_RECEIPT_DISCOUNT = \'рассогласование по полю" +
            " \"Сумма скидки (надбавки)\"\'</string>\r\n  <string>AVQFR_BAD_RECEIPT_TOTAL = \'рассогласование по полю \"Ито" +
            "го к оплате\"\'</string>\r\n  <string>AVQFR_BAD_RECEIPT_CENTS = \'неправильное значение дробной части де" +
            "нежного поля\'</string>\r\n  <string>AVQFR_BAD_TAXPAYER_NUMBER = \'задан неверный УНП\'</string>\r\n  " +
            "<string>AVQFR_BAD_CORRECTION_VALUE = \'задана ненулевая сумма коррекции при отсутствии коррекций\'</string" +
            ">\r\n  <string>AVQFR_TOTAL_TRADE_OVERFLOW = \'переполнение счетчика суммарного торгового оборота\'</strin" +
            "g>\r\n  <string>AVQFR_UNKNOWN = \'неизвестная ошибка\'</string>\r\n  <string>TR_EMPTY_INPUT = \'неверные вх" +
            "одные данные (данные отсутствуют)\'</string>\r\n  <string>TR_INVALID_TYPE = \'неверный тип д" +
            "анных\'</string>\r\n  <string>TR_INSUFFICIENT_BYTES = \'недостаточно данных для считывания и" +
            "нформации\'</string>\r\n  <string>USB_IO = \"Input/Output Error\"</string>\r\n  <string>US" +
            "B_INVALID_PARAM = \"Invalid parameter\"</string>\r\n  <string>USB_ACCESS = \"Access deni" +
            "ed (insufficient permissions)\"</string>\r\n  <string>USB_NO_DEVICE = \"No such device" +
            " (it may have been disconnected)\"</string>\r\n  <string>USB_NOT_FOUND = \"Entity not fo" +
            "und\"</string>\r\n  <string>USB_BUSY = \"Resource busy\"</string>\r\n  <string>USB_TIMEOUT " +
            "= \"Operation timed out\"</string>\r\n  <string>USB_OVERFLOW = \"Overflow\"</string>\r\n  <string" +
            ">USB_PIPE = \"Pipe error\"</string>\r\n  <string>USB_INTERRUPTED = \"System call interrupted (" +
            "perhaps due to signal)\"</string>\r\n  <string>USB_NO_MEM = \"Insufficient memory\"</string" +
            ">\r\n  <string>USB_NOT_SUPPORTED = \"Operation not supported or unimplemented on this plat" +
            "form\"</string>\r\n  <string>USB_BAD_DESCRIPTOR = \"Malformed descriptor\"</string>\r\n  <str" +
            "ing>USB_OTHER = \"Other error\"</string>\r\n  <string>CRT_MISSING_DEVICE_ID = \"missing de" +
            "vice id\"</string>\r\n  <string>CRT_MISSING_OWNER_TAX_NUMBER = \"missing owner tax number" +
            "\"</string>\r\n  <string>CRT_MISSING_OPERATOR_CODE = \"missing operator code\"</string>\r\n  <s" +
            "tring>CRT_MISSING_SERIAL_NUMBER = \"missing serial number\"</string>\r\n  <string>CRT_MISSIN" +
            "G_OWNER_NAME = \"missing owner name in certificate\"</string>\r\n  <string>CRT_MISSING_CERT_" +
            "SERIAL = \"missing cert serial\"</string>\r\n  <string>CRT_INVALID = \"invalid certificate\"" +
            "</string>\r\n  <string>AVTPCR_ATTR_NOT_FOUND = \'missing required attribute\'</string>\r\n  <string>T" +
            "IN_CODE_LEN = \"invalid code length\"</string>\r\n  <string>TIN_EMPTY_NAME = \"empty name\"</string>" +
            "\r\n  <string>TIN_NAME_LEN = \"invalid name length\"</string>\r\n  <string>TIN_INVALID_GTIN =" +
            " \"invalid gtin/ean\"</string>\r\n  <string>TIN_ZERO_SUM = \"invalid sum: can\'t be 0\"</string" +
            ">\r\n  <string>TIN_NEGATIVE_SUM = \"invalid sum: can\'t be negative\"</string>\r\n  <string>TIN" +
            "_SUM_OVERFLOW = \"sum overflow\"</string>\r\n  <string>TIN_QUANTITY_OVERFLOW = \"quantity ove" +
            "rflow\"</string>\r\n  <string>TIN_ZERO_QUANTITY = \"invalid quantity: 0\"</string>\r\n  <string" +
            ">TIN_EMPTY_CASHIER = \"empty cashier name\"</string>\r\n  <string>TIN_NO_ITEMS = \"invalid ite" +
            "ms array: no items\"</string>\r\n  <string>TIN_MAX_ITEMS = \"too many items\"</string>\r\n  <s" +
            "tring>TIN_NOT_ENOUGH_MONEY = \"not enough payed\"</string>\r\n  <string>TIN_CASHLESS_OVERFLO" +
            "W = \"too much cashless payment\"</string>\r\n  <string>TIN_CASH_OVERFLOW = \"too much cash\"" +
            "</string>\r\n  <string>TIN_NEGATIVE_CHANGE = \"invalid change: can\'t be negative\"</string>\r\n  <" +
            "string>TIN_CASHIER_LEN = \"invalid cashier length\"</string>\r\n  <string>TIN_NOT_ENOUGH_CAS" +
            "H_IN = \"not enough money in cash box\"</string>\r\n  <string>TSRV_APP_WAS_NOT_CONFIGURED = " +
            "\"application was not configured properly\"</string>\r\n  <string>TSRV_EMPTY_ADDRESS = \"no" +
            " address provided\"</string>\r\n  <string>TSRV_DISPATCHER_NOT_FOUND = \"dispatcher not fou" +
            "nd\"</string>\r\n  <string>TSRV_DESERIALIZE_ERROR = \"failed to deserialize value\"</string>" +
            "\r\n  <string>TSRV_EMPTY_MSG_DATA = \"data field is required but was not provided\"</string" +
            ">\r\n  <string>TSRV_ACTION_NOT_FOUND = \"\'action\' was not found\"</string>\r\n  <string>TSRV_IN" +
            "VALID_HEADER = \"invalid header value\"</string>\r\n  <string>TSRV_TOKEN_NOT_FOUND = \"token" +
            " was not found\"</string>\r\n  <string>TSRV_INVALID_SUM_DEC_PART = \"invalid sum decimal pa" +
            "rt. should always have 2 digits after dot\"</string>\r\n  <string>TSRV_INVALID_QUANTITY_D" +
            "EC_PART = \"invalid quantity decimal part. should always have 3 digits after dot\"</strin" +
            "g>\r\n  <string>TSRV_NEGATIVE_CHEQUE_DISCOUNT = \"cheque discount can\'t be negative\"</string>" +
            "\r\n  <string>TSRV_TOKEN_NOT_ACTIVE = \"token is not active\"</string>\r\n  <string>TSRV_ITEM_NO" +
            "T_FOUND = \"item was not found in storage\"</string>\r\n  <string>PR_IO_ERROR = \"printer I" +
            "/O error\"</string>\r\n  <string>PR_NOT_FOUND = \"printer was not found\"</string>\r\n  <stri" +
            "ng>PR_USB_ERROR = \"usb printer error\"</string>\r\n  <string>SM_SESSION_EXISTS = \"session" +
            " already exists. remove existing session or restart app\"</string>\r\n  <string>SM_INVALID" +
            "_SESSION = \"invalid session id\"</string>\r\n  <string>SM_SID_NOT_FOUND = \"session id was" +
            " not found\"</string>\r\n  <string>TORD_FAILED_TO_REMOVE = \"failed to remove prev order\"</" +
            "string>\r\n  <string>TORD_FAILED_TO_DESER = \"failed to deserialize prev order (file may be" +
            " corrupted)\"</string>\r\n  <string>TORD_READ_FAILED = \"failed to read order\"</string>\r\n  " +
            "<string>TORD_WRITE_FAILED = \"failed to write order\"</string>\r\n  <string>TORD_NOT_FOUND" +
            " = \"order was not found\"</string>\r\n</ArrayOfString>")]
        public global::System.Collections.Specialized.StringCollection errors_description {
            get {
                return ((global::System.Collections.Specialized.StringCollection)(this["errors_description"]));
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("G3AwMjAzMA==")]
        public string open_drawer_command {
            get {
                return ((string)(this["open_drawer_command"]));
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::System.Collections.Specialized.StringCollection payment_types {
            get {
                return ((global::System.Collections.Specialized.StringCollection)(this["payment_types"]));
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string header_top_before {
            get {
                return ((string)(this["header_top_before"]));
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string header_top_after {
            get {
                return ((string)(this["header_top_after"]));
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string header_doc_before {
            get {
                return ((string)(this["header_doc_before"]));
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string header_doc_after {
            get {
                return ((string)(this["header_doc_after"]));
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string header_info_before {
            get {
                return ((string)(this["header_info_before"]));
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string header_info_after {
            get {
                return ((string)(this["header_info_after"]));
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string cash_service_article {
            get {
                return ((string)(this["cash_service_article"]));
            }
        }
    }
}

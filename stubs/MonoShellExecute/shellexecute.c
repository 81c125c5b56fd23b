/* Stands in for the open-handler fallback of Mono 6.8's Process.Start with UseShellExecute (a file or
 * an address): its runtime finds xdg-open on PATH, then leaves on the failure of the first attempt
 * without running it. Loaded as a Mono profiler module (MONO_ENV_OPTIONS=--profile=shellexecute, with
 * this folder's bin/ on LD_LIBRARY_PATH), it puts its own internal call in front of the runtime's:
 * the runtime's is tried first, and when it fails the target is handed to xdg-open through it. */
#include <stddef.h>
#include <string.h>

typedef struct { void *process_handle; unsigned int pid; } ProcessInfo;
typedef struct { unsigned short error_code; unsigned short hidden_0; void *hidden_1 [12]; } MonoError;
typedef unsigned char (*ShellExecuteCall) (void **start_info, ProcessInfo *process_info, MonoError *error);

extern void *mono_profiler_create (void *profiler);
extern void mono_profiler_set_assembly_loaded_callback (void *handle, void (*callback) (void *profiler, void *assembly));
extern void *mono_assembly_get_image (void *assembly);
extern const char *mono_image_get_name (void *image);
extern void *mono_class_from_name (void *image, const char *name_space, const char *name);
extern void *mono_class_get_method_from_name (void *klass, const char *name, int param_count);
extern void *mono_class_get_field_from_name (void *klass, const char *name);
extern void *mono_lookup_internal_call (void *method);
extern void mono_add_internal_call_with_flags (const char *name, const void *method, int cooperative);
extern void mono_field_get_value (void *obj, void *field, void *value);
extern void mono_field_set_value (void *obj, void *field, void *value);
extern void *mono_domain_get (void);
extern void *mono_string_new (void *domain, const char *text);
extern char *mono_string_to_utf8 (void *text);
extern void mono_free (void *pointer);
extern char *monoeg_g_find_program_in_path (const char *program);
extern char *monoeg_g_shell_quote (const char *text);

#define ERROR_OUTOFMEMORY 14

static ShellExecuteCall runtime_shell_execute;
static void *file_name_field, *arguments_field;

static unsigned char
shell_execute (void *start_info, ProcessInfo *process_info)
{
	MonoError error = { 0 };
	unsigned char started = runtime_shell_execute (&start_info, process_info, &error);
	if (started || process_info->pid == (unsigned int) -ERROR_OUTOFMEMORY)
		return started;
	char *handler = monoeg_g_find_program_in_path ("xdg-open");
	if (handler == NULL)
		return started;

	/* The handler is started as "xdg-open 'file' arguments", as the runtime means to. */
	void *file_name, *arguments;
	mono_field_get_value (start_info, file_name_field, &file_name);
	mono_field_get_value (start_info, arguments_field, &arguments);
	char *file = mono_string_to_utf8 (file_name);
	char *quoted_file = monoeg_g_shell_quote (file);
	char *extra = arguments ? mono_string_to_utf8 (arguments) : NULL;
	char handler_arguments [strlen (quoted_file) + (extra ? strlen (extra) : 0) + 2];
	strcpy (handler_arguments, quoted_file);
	if (extra && *extra)
		strcat (strcat (handler_arguments, " "), extra);

	void *handler_name = mono_string_new (mono_domain_get (), handler);
	void *handler_argument_text = mono_string_new (mono_domain_get (), handler_arguments);
	mono_field_set_value (start_info, file_name_field, handler_name);
	mono_field_set_value (start_info, arguments_field, handler_argument_text);
	started = runtime_shell_execute (&start_info, process_info, &error);
	mono_field_set_value (start_info, file_name_field, file_name);
	mono_field_set_value (start_info, arguments_field, arguments);

	mono_free (file);
	mono_free (quoted_file);
	mono_free (extra);
	mono_free (handler);
	return started;
}

static void
assembly_loaded (void *profiler, void *assembly)
{
	void *image = mono_assembly_get_image (assembly);
	if (runtime_shell_execute || strcmp (mono_image_get_name (image), "System"))
		return;
	void *process = mono_class_from_name (image, "System.Diagnostics", "Process");
	void *start_info = mono_class_from_name (image, "System.Diagnostics", "ProcessStartInfo");
	void *method = process ? mono_class_get_method_from_name (process, "ShellExecuteEx_internal", 2) : NULL;
	if (method == NULL || start_info == NULL)
		return;
	file_name_field = mono_class_get_field_from_name (start_info, "fileName");
	arguments_field = mono_class_get_field_from_name (start_info, "arguments");
	runtime_shell_execute = (ShellExecuteCall) mono_lookup_internal_call (method);
	mono_add_internal_call_with_flags ("System.Diagnostics.Process::ShellExecuteEx_internal", shell_execute, 1);
}

void
mono_profiler_init_shellexecute (const char *options)
{
	mono_profiler_set_assembly_loaded_callback (mono_profiler_create (NULL), assembly_loaded);
}

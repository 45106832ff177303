/* Stand-in for the native iOS app that embeds the tour: the "__Internal" functions that SceneController declares. */
#include <stdio.h>
#include <stdlib.h>

typedef void (*send_fn)(const char *obj, const char *method, const char *arg);
typedef char *(*value_fn)(const char *key);

static send_fn send_message;
static value_fn session_value;

void host_set_callbacks(send_fn send, value_fn value)
{
    send_message = send;
    session_value = value;
}

static void reply(const char *key)
{
    char method[64];
    char *value = session_value(key);
    snprintf(method, sizeof method, "u_get_%s", key);
    send_message("SceneController", method, value ? value : "");
    free(value);
}

void get_u_id(void) { reply("u_id"); }
void get_token(void) { reply("token"); }
void get_companyId(void) { reply("companyId"); }
void get_place_id(void) { reply("place_id"); }
void get_type_serv(void) { reply("type_serv"); }
void get_big_surface_id(void) { reply("big_surface_id"); }
void get_company_id(void) { reply("company_id"); }
void get_big_surface_url_logo(void) { reply("big_surface_url_logo"); }
void get_company_sub(void) { reply("company_sub"); }
void get_url_360(void) { reply("url_360"); }
void get_big_surface_name(void) { reply("big_surface_name"); }
void get_language(void) { reply("language"); }

void terminateUnity(void)
{
    printf("[ios] terminateUnity\n");
    fflush(stdout);
}

void unityRequestAction(int action)
{
    printf("[ios] action %d\n", action);
    fflush(stdout);
}

void unityPresentAlert(const char *msg)
{
    printf("[ios] alert %s\n", msg);
    fflush(stdout);
}

void unityTextToSpeech(const char *msg)
{
    printf("[speech] %s\n", msg);
    fflush(stdout);
}

void verifyMicrophoneAuthorization(void)
{
    send_message("SceneController", "u_get_error_speech", "Autorizado_speech");
    send_message("SceneController", "u_get_error_speech", "Autorizado_mic");
}

void startRecordingSpeech(void)
{
    printf("[ios] recording\n");
    fflush(stdout);
}

void stopRecordingSpeech(void)
{
    char *text = session_value("speech_text");
    printf("[ios] stop recording\n");
    fflush(stdout);
    send_message("SceneController", "u_get_speech_text", text ? text : "");
    free(text);
}

// Stand-in for Mobile App Tracking's native library (libmobileapptracker): the seven functions MATInitializer imports, each printing one line; nothing is sent.
#include <stdio.h>

typedef struct { const char *name; int quantity; double unitPrice; double revenue; } MATItem;

static void done(void) { printf("\n"); fflush(stdout); }

void initNativeCode(const char *advertiserId, const char *conversionKey) { printf("MAT: initNativeCode %s %s", advertiserId, conversionKey); done(); }
void measureSession(void) { printf("MAT: measureSession"); done(); }
void setExistingUser(int existingUser) { printf("MAT: setExistingUser %d", existingUser); done(); }
void measureAction(const char *action) { printf("MAT: measureAction %s", action); done(); }
void setDebugMode(int debugMode) { printf("MAT: setDebugMode %d", debugMode); done(); }
void setAllowDuplicates(int allowDuplicates) { printf("MAT: setAllowDuplicates %d", allowDuplicates); done(); }

void measureActionWithEventItems(const char *eventName, MATItem *eventItems, int eventItemCount, const char *referenceId, double revenue,
	const char *currencyCode, int transactionState, const char *receiptData, const char *receiptSignature)
{
	printf("MAT: measureActionWithEventItems %s", eventName);
	for (int i = 0; i < eventItemCount; i++)
		printf(" [%s x%d %g %g]", eventItems[i].name, eventItems[i].quantity, eventItems[i].unitPrice, eventItems[i].revenue);
	printf(" %s %g %s %d \"%s\" \"%s\"", referenceId, revenue, currencyCode, transactionState, receiptData, receiptSignature);
	done();
}

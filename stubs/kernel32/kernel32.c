/*
 * Stand-in for kernel32.dll on Linux: the three volume calls that
 * BrideTec.Win32API.Wrapper.FileIO.VolumeInfo makes, built as libkernel32.so and mapped to it by
 * BrideTec.Win32API.Wrapper.FileIO.dll.config. A drive letter X is a folder, or a link to one,
 * named "X:\" in the working directory, the root path string that VolumeInfo builds.
 */
#include <limits.h>
#include <mntent.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <sys/statvfs.h>

#define DRIVE_NO_ROOT_DIR 1
#define DRIVE_FIXED 3
#define DRIVE_CDROM 5

/* Writes the type of the file system that holds path (the mount with the longest matching
   mount point) into name. */
static void file_system_name(const char *path, char *name, size_t size)
{
	size_t best = 0;
	struct mntent *entry;
	FILE *mounts = setmntent("/proc/self/mounts", "r");

	snprintf(name, size, "%s", "");
	if (mounts == NULL)
		return;
	while ((entry = getmntent(mounts)) != NULL) {
		size_t length = strlen(entry->mnt_dir);
		if (length >= best && strncmp(path, entry->mnt_dir, length) == 0
			&& (path[length] == '/' || path[length] == '\0' || length == 1)) {
			best = length;
			snprintf(name, size, "%s", entry->mnt_type);
		}
	}
	endmntent(mounts);
}

static int is_drive(const char *root)
{
	struct stat st;
	return stat(root, &st) == 0 && S_ISDIR(st.st_mode);
}

int GetLogicalDrives(void)
{
	char root[] = "A:\\";
	int mask = 0;
	int i;

	for (i = 0; i < 26; i++) {
		root[0] = (char)('A' + i);
		if (is_drive(root))
			mask |= 1 << i;
	}
	return mask;
}

int GetDriveType(const char *root)
{
	char path[PATH_MAX];
	char type[64];

	if (!is_drive(root) || realpath(root, path) == NULL)
		return DRIVE_NO_ROOT_DIR;
	file_system_name(path, type, sizeof type);
	if (strcmp(type, "iso9660") == 0 || strcmp(type, "udf") == 0)
		return DRIVE_CDROM;
	return DRIVE_FIXED;
}

int GetVolumeInformation(const char *root, char *label, unsigned int labelSize,
	unsigned int *serial, unsigned int *maxComponentLength, unsigned int *flags,
	char *fileSystemName, unsigned int fileSystemNameSize)
{
	char path[PATH_MAX];
	struct statvfs vfs;
	const char *name;

	if (labelSize > 0)
		label[0] = '\0';
	if (!is_drive(root) || realpath(root, path) == NULL || statvfs(path, &vfs) != 0)
		return 0;

	/* The label is the name of the folder that the drive leads to. */
	name = strrchr(path, '/');
	snprintf(label, labelSize, "%s", name[1] != '\0' ? name + 1 : path);
	file_system_name(path, fileSystemName, fileSystemNameSize);
	*serial = (unsigned int)vfs.f_fsid;
	*maxComponentLength = (unsigned int)vfs.f_namemax;
	*flags = (unsigned int)vfs.f_flag;
	return 1;
}
